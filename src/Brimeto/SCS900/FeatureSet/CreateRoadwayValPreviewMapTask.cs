/*
 * Shows a cross-section map preview of the alignment built by the key-in road builder, which it
 * reads from the workflow's shared data. OnInit wraps that builder in a CreateRoadwayValMapModel.
 * OnInitMap pushes the model's polyline and tangent points to the cross-section map and zooms to
 * the polyline's extents. OnDestroy drops the model and clears the map alignment. OnInit must run
 * before OnInitMap, because UpdateMapAlignment dereferences m_dataModel without a null check.
 */
#region Using Directives


using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Resources;

#endregion

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// preview map for alignment of create roadway wrkflow
    /// </summary>
    public class CreateRoadwayValPreviewMapTask : BaseCogoTask
    {
        #region Fields

        /// <summary>
        /// Set in OnInit, handed to the base class through DataModel, and set to null in OnDestroy.
        /// </summary>
        private CreateRoadwayValMapModel m_dataModel;
        #endregion

        #region Properties

        protected override bool ShouldShowKeyboard
        {
            get
            {
                return false;
            }
        }

        public override bool ShouldEnableTapAndHold
        {
            get
            {
                return false;
            }
        }

        protected override int NumberOfTopControls
        {
            get
            {
                return 1;
            }
        }

        protected override eMapViewMode InitMapMode
        {
            get { return eMapViewMode.eXSectionMode; }
        }
        #endregion

        #region Overrides

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Task_CreatedVerticalAlignment; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return null; }
        }

        protected override ICogoModel DataModel
        {
            get { return m_dataModel; }
        }

        public CreateRoadwayValPreviewMapTask(IWorkflowArgs args)
            : base(args)
        {
           
            ShouldShowListButton = false;
            ShouldShowHelpButton = false;
        }

        protected override void OnInit()
        {
            base.OnInit();

            SetCancelButtonText(SCS900Strings.Btn_Close);

            // The as cast yields null when the stored object is not an IKeyInRoadBuilder, and that
            // null is still passed to the model constructor.
            IKeyInRoadBuilder kir = GetData(FeatureDataNameConsts.KEYIN_ROADWAY_BULIDER)
                                    as IKeyInRoadBuilder;
            
            m_dataModel = new CreateRoadwayValMapModel(kir);
 
        }
        /// <summary>
        /// set alignment view
        /// </summary>
        /// <param name="map"></param>
        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);
            // The alignment is set before zooming, so the map already holds the polyline whose
            // extents are used below.
            UpdateMapAlignment();

            if (m_dataModel.Polyline != null)
            {
                NLExtents extents = m_dataModel.Polyline.GetExtents();

                //add a border
                extents.AdjustBorder(0.125);
                CurrentMap.ZoomRect(extents);
            }
        }

        protected override void OnDestroy()
        {
            m_dataModel = null;           

            // Calls SetXSectionMapAlignment directly with nulls instead of UpdateMapAlignment,
            // which would dereference the model field that was just nulled.
            SetXSectionMapAlignment(null, null);
    
            base.OnDestroy();
        }

        /// <summary>
        /// Tangent points are passed only together with a polyline; without a polyline both
        /// arguments are null, which clears the map alignment.
        /// </summary>
        protected virtual void UpdateMapAlignment()
        {
            if (m_dataModel.Polyline != null)
            {
                SetXSectionMapAlignment(m_dataModel.Polyline, m_dataModel.TangentPoints);
            }
            else
            {
                SetXSectionMapAlignment(null, null);
            }
        }
        #endregion
    }
}
