/*
 * Sets up a cogo task that measures distance between points or along a line segment. The
 * constructor turns on line segment selection, OnInit builds the model that the base class reaches
 * through DataModel, and OnDestroy drops it. The model is created with the angle units from the
 * workflow arguments, so DataModel returns null before OnInit and after OnDestroy.
 */
using System;
using Brimeto.Notelib;
using Brimeto.Notelib.Net;
using Brimeto.Notelib.Units;

using Brimeto.SCS900.Resources;
using Brimeto.SCS900.RWOutputLib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Map.MapFile;
using Brimeto.SCS900.Driver.GPS.GPSOutputLib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Input;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Task;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Driver.GPS;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet {
	/// <summary>
	/// The ComputeDistanceTask is the Cogo Task that computes the distance between points or along a line segment.
	/// </summary>
	public class ComputeDistanceTask : BaseCogoTask {

        #region -----> internal member

        /// <summary>
        /// Exists only between OnInit and OnDestroy; null otherwise.
        /// </summary>
        ComputeDistanceModel computeDistance;

        protected override bool ShouldShowKeyboard
        {
            // The keyboard is shown only when the UI is not in WVGA mode.
            get { return this.GetUIFactory().Application.IsWVGAUIMode ? false : true; }
        }

		/// initialize the first row text
		protected override NLSmartString InitFirstRowText
		{
			get
			{
				return SCS900Strings.Lbl_DistanceBetweenPoints;
			}
		}

		/// initialize the second row text
		protected override NLSmartString InitSecondRowText
		{
			get
			{
				return SCS900Strings.Lbl_TapPointOrLineSegment;
			}
		}

        protected override ICogoModel DataModel
        {
            get  {return computeDistance;} 
        }
        #endregion
        #region -----> ctor & overrides

        public ComputeDistanceTask(IWorkflowArgs args) : base(args) 
        {
            // Runs at construction, so segment selection is already on before OnInit.
            this.EnableLineSegmentSelection(UInt32.MaxValue);
        }
        #endregion
        #region --> protected methods

        /// <summary>
        /// Called when the task is being intialized.
        /// </summary>
        protected override void OnInit()
        {
            base.OnInit();
			// The open workflow's angle unit integer is cast straight to AngleUnits for the model.
			computeDistance = new ComputeDistanceModel((AngleUnits) (WorkflowArgs.OpenWOWorkflowArgs.AngleUnit.IntValue));
        }


        protected override void OnDestroy()
        {
            // The model is released before the base teardown runs.
            computeDistance = null;
            base.OnDestroy();
        }
        #endregion
    }
}
