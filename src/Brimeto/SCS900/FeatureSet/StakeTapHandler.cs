/*
 * Handles tap-and-hold stake commands on map objects for the StakeTap feature and hands real
 * stakeout to the StakeoutObject mode. The current object is stored in
 * GlobalData.LastStakeoutObject, so it is shared with other stakeout features. Point and line
 * codes first run the stakeout settings workflow if it has not been shown yet. They then publish
 * the tapped object through GlobalData, record a selection-method value and stack the stakeout
 * mode. Any other code falls through to the base handler.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel.Linear;
using Brimeto.SCS900.Framework.Catalog;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Data.DataType;
using Brimeto.SCS900.Framework.Terminator;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Utility;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.GeodeticSupport;
using Brimeto.SCS900.Lib;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using System.Windows.Forms;

namespace Brimeto.SCS900.FeatureSet
{
	internal class StakeTapHandler : StakeoutFeatureBase
	{
		public override FEATURE_TYPE FeatureID
		{
			get
			{
				return FEATURE_TYPE.StakeTap;
			}
		}

		protected override IGCShapeObject CurrentObject
		{
			get
			{
				return GlobalData.LastStakeoutObject;
			}
			set
			{
				GlobalData.LastStakeoutObject = value;
			}
		}

		public virtual IGCShapeObject ShapeObject
		{
			get
			{
				return SelectedObject;
			}
			set
			{
				SelectedObject = value;
			}
		}

		public IGCShapeObject StakeoutShape => StartObject;

		public virtual IDesignSurface DesignSurface
		{
			get
			{
				return SelectedDesignSurface;
			}
			set
			{
				SelectedDesignSurface = value;
			}
		}

		/// <summary>
		/// Reports success without storing any position.
		/// </summary>
		protected override bool SaveCurrentPosition()
		{
			return true;
		}

		/// <summary>
		/// Left empty so this feature adds no cancel button.
		/// </summary>
		protected override void AddCancelButton()
		{
		}

		protected override bool ProcessTapHold(int iCode, object shObj, NLLocation locTap)
		{
			if (iCode == TapHoldHelper.constStakePoint)
			{
				if (StakeoutSettingArgs.HasBeenShown.IntValue == 0)
				{
					IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.StakeoutSettings);
					if (!ExecuteWorkflow(workflow))
					{
						// A cancelled settings workflow still returns true, so the tap counts as
						// handled but nothing is staked.
						return true;
					}
				}
				// A direct cast, so a tapped object that is not an IGCShapeObject throws here
				// instead of becoming null.
				GlobalData.NewStakeObject = (IGCShapeObject)shObj;
				GlobalData.LastStakeoutObject = (IGCShapeObject)shObj;
				WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
				// The point path writes 13 to LastObjectMethod, and the line path writes 15.
				workflowArgsQuickModifier.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 13);
				StackMode(FEATURE_TYPE.StakeoutObject);
				// NewStakeObject holds the tapped object only around the StackMode call and is
				// reset to null right after it.
				GlobalData.NewStakeObject = null;
				return true;
			}
			if (iCode == TapHoldHelper.constStakeLine)
			{
				if (StakeoutSettingArgs.HasBeenShown.IntValue == 0)
				{
					IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.StakeoutSettings);
					if (!ExecuteWorkflow(workflow))
					{
						return true;
					}
				}
				// Uses 'as', so a tapped object that is not a polyline leaves both globals null
				// instead of throwing.
				GlobalData.NewStakeObject = shObj as IGCPolyline;
				GlobalData.LastStakeoutObject = shObj as IGCPolyline;
				WorkflowArgsQuickModifier workflowArgsQuickModifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SelectObjectsWorkflowArgs));
				workflowArgsQuickModifier.SetIntValue(SelectObjectsWorkflowArgs.LastObjectMethod, 15);
				StackMode(FEATURE_TYPE.StakeoutObject);
				GlobalData.NewStakeObject = null;
				return true;
			}
			return base.ProcessTapHold(iCode, shObj, locTap);
		}
	}
}
