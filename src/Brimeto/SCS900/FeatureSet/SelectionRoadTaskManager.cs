/*
 * Answers yes-or-no questions about which road selection path a stakeout workflow should take,
 * using values held in a shared workflow argument set. Each check re-reads the task path and the
 * selected road object type from that set. The option checks also read a reset flag and an integer
 * discovery option, so answers follow any later change to those values. The default-path checks
 * combine the object type with whether the alignment has cross sections defined, and the tie-only
 * checks split one path by that same flag.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using static Brimeto.SCS900.Framework.WorkflowArgs.StakeoutRoadSettingWorkflowArgs;
using Brimeto.SCS900.Framework.ExtensionMethods;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectionRoadTaskManager
    {
        /// <summary>
        /// Shared workflow argument set; nothing is cached from it, so each predicate sees its
        /// current contents.
        /// </summary>
        private readonly IWorkflowArgs args;
        public SelectionRoadTaskManager(IWorkflowArgs Args) { args = Args; }

        /// <summary>
        /// Gate for every IsOption check: all of them return false unless the task path is
        /// STAKEOUT_FEATURE_GENERAL.
        /// </summary>
        public bool IsShowOptionEnabled()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_FEATURE_GENERAL;
        }
        public bool IsOptionIgnore()
        {
            if (!IsShowOptionEnabled()) return false;
            // With the reset flag set, no option counts as chosen; otherwise only discovery value
            // 3 yields true.
            if (!RoadResetFindOption.BoolValue)
            {
                if (RoadDiscoverObjOption.IntValue == 3)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Value 2 is shared with IsOptionStationOffsetSelected, and the object type splits them:
        /// with type SURFACE and value 2 this returns true and that one false, while type ALIGN
        /// reverses both answers.
        /// </summary>
        public bool IsOptionStationSelected()
        {
            if (IsShowOptionEnabled() && !RoadResetFindOption.BoolValue)
            {
                if (stakeObjType == StakeRoadObjType.ALIGN)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return RoadDiscoverObjOption.IntValue == 2;
        }
        public bool IsOptionStationOffsetSelected()
        {
            if (IsShowOptionEnabled() && !RoadResetFindOption.BoolValue)
            {
                if (stakeObjType != StakeRoadObjType.ALIGN)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return RoadDiscoverObjOption.IntValue == 2;
        }

        /// <summary>
        /// Both feature checks need type NONE and differ only by discovery value, 1 here and 4 in
        /// IsOptionRoadFeatureOffsetSelected.
        /// </summary>
        public bool IsOptionRoadFeatureSelected()
        {
            if (IsShowOptionEnabled() && !RoadResetFindOption.BoolValue)
            {
                if (stakeObjType != StakeRoadObjType.NONE)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return RoadDiscoverObjOption.IntValue == 1;
        }
        public bool IsOptionRoadFeatureOffsetSelected()
        {
            if (IsShowOptionEnabled() && !RoadResetFindOption.BoolValue)
            {
                if (stakeObjType != StakeRoadObjType.NONE)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return RoadDiscoverObjOption.IntValue == 4;
        }

        /// <summary>
        /// Needs type SURFACE and accepts either value 1 or 5; value 1 does not clash with
        /// IsOptionRoadFeatureSelected, because that check needs type NONE.
        /// </summary>
        public bool IsOptionRoadTieSelected()
        {
            if (IsShowOptionEnabled() && !RoadResetFindOption.BoolValue)
            {
                if (stakeObjType == StakeRoadObjType.SURFACE)
                {
                    if (RoadDiscoverObjOption.IntValue == 1)
                    {
                        return true;
                    }
                    return RoadDiscoverObjOption.IntValue == 5;
                }
            }
            return false;
        }
        public bool IsOptionCustomTieSelected()
        {
            if (IsShowOptionEnabled() && !RoadResetFindOption.BoolValue)
            {
                if (stakeObjType != StakeRoadObjType.SURFACE)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
            return RoadDiscoverObjOption.IntValue == 6;
        }

        /// <summary>
        /// On the DEFAULT path with type NONE or SURFACE, the answer is the alignment's
        /// IsXSectionDefined flag, so an alignment must be stored under GCALIGNMENT.
        /// </summary>
        public bool IsDefaultRoadFeatureOrCatchPointPath()
        {
            switch (roadSelectionTaskPath)
            {
                case RoadSelectionTaskPath.DEFAULT:
                    if (stakeObjType == StakeRoadObjType.NONE ||
                        stakeObjType == StakeRoadObjType.SURFACE)
                    {
                        return ((IGCAlignment)args.GetData(WorkflowArgNames.GCALIGNMENT)).IsXSectionDefined;
                    }
                    break;
                default:
                    break;
            }
            return false;
        }
        public bool IsDefaultRoadFeaturePath()
        {
            if (roadSelectionTaskPath == RoadSelectionTaskPath.DEFAULT &&
                stakeObjType == StakeRoadObjType.NONE)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// For SURFACE on the DEFAULT path this is the exact opposite of
        /// IsDefaultRoadFeatureOrCatchPointPath, so exactly one of the two is true.
        /// </summary>
        public bool IsDefaultRoadHalValCatchPointPath()
        {
            switch (roadSelectionTaskPath)
            {
                case RoadSelectionTaskPath.DEFAULT:
                    if (stakeObjType == StakeRoadObjType.SURFACE)
                    {
                        return !(((IGCAlignment)args.GetData(WorkflowArgNames.GCALIGNMENT)).IsXSectionDefined);
                    }
                    break;
                default:
                    break;
            }
            return false;
        }
        public bool IsDefaultRoadSurfacePath()
        {
            if (roadSelectionTaskPath == RoadSelectionTaskPath.DEFAULT &&
                stakeObjType == StakeRoadObjType.ALIGN)
            {
                return true;
            }
            return false;
        }

        public bool IsRoadFeatureOnlyPath()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_FEATURE_ONLY;
        }
        /// <summary>
        /// True on the STAKEOUT_STATION_ONLY path, or on the general path when the station option
        /// is chosen.
        /// </summary>
        public bool IsStationOnlyPath()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_STATION_ONLY || IsOptionStationSelected();
        }
        /// <summary>
        /// Only the STAKEOUT_STATION_ONLY path can give true here; passing IsStationOnlyPath
        /// through the station option still returns false, because the inner check demands that
        /// path plus type SURFACE.
        /// </summary>
        public bool IsStationOnlyPathWithRoadHalValCatchPointPath()
        {
            if (IsStationOnlyPath())
            {
                if (roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_STATION_ONLY &&
                    stakeObjType == StakeRoadObjType.SURFACE)
                {
                    return !(((IGCAlignment)args.GetData(WorkflowArgNames.GCALIGNMENT)).IsXSectionDefined);
                }
            }
            return false;
        }
        /// <summary>
        /// This check and IsDefineRoadTieOnly split the STAKEOUT_FEATURE_TIE_ONLY path by
        /// IsXSectionDefined, so on that path exactly one is true, and on any other path both are
        /// false.
        /// </summary>
        public bool IsSelectRoadTieOnly()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_FEATURE_TIE_ONLY && 
                ((IGCAlignment)args.GetData(WorkflowArgNames.GCALIGNMENT)).IsXSectionDefined;
        }
        public bool IsDefineRoadTieOnly()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_FEATURE_TIE_ONLY && 
                !((IGCAlignment)args.GetData(WorkflowArgNames.GCALIGNMENT)).IsXSectionDefined;
        }
        public bool IsRoadFeatureWizardPath()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.DEFAULT || roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_FEATURE_GENERAL;
        }
        public bool IsSelectStationOnlyWithNoUI()
        {
            return roadSelectionTaskPath == RoadSelectionTaskPath.STAKEOUT_STATION_ONLY && args.HideUI;
        }

        #region data get-set
        /// <summary>
        /// Each property casts the stored value straight to its enum, so the task path and object
        /// type must be set before any predicate runs.
        /// </summary>
        private RoadSelectionTaskPath roadSelectionTaskPath
        {
            get { return (RoadSelectionTaskPath)args.GetData(WorkflowArgNames.ROAD_SELECTION_TASK_PATH); }
        }
        private StakeRoadObjType stakeObjType
        {
            get { return (StakeRoadObjType)args.GetData(WorkflowArgNames.SELECTED_ROAD_OBJ_TYPE); }
        }
        #endregion
    }
}
