// Stand-in for the host application: panel tasks that work on the map (headless: the map is the host's map object).
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>A task whose panel shows the map; map taps arrive through OnNewMapPosition.</summary>
    public abstract class MapBasedWorkflowTask : WorkflowPanelTask
    {
        protected MapBasedWorkflowTask(IWorkflowArgs args)
            : base(args)
        {
        }

        /// <summary>The map the task works on (set by the start or a test).</summary>
        public IGCMap CurrentMap { get; set; }

        protected IGCUIFactory CurrentUIFactory
        {
            get { return GetUIFactory(); }
        }

        protected virtual eMapViewMode InitMapMode
        {
            get { return default(eMapViewMode); }
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            return true;
        }

        protected virtual void OnInitMap(IGCMap map)
        {
        }

        protected virtual void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
        }

        protected virtual void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
        }

        /// <summary>Headless: the user taps the map at a location.</summary>
        public void TapMap(NLLocation loc)
        {
            WorkflowManager.Instance.Invoke(() =>
            {
                bool handled = false;
                OnNewMapPosition(loc, ref handled);
            });
        }
    }

    /// <summary>A map task with rows of controls above the map.</summary>
    public abstract class MapBasedWorkflowTaskWithTopControls : MapBasedWorkflowTask
    {
        protected MapBasedWorkflowTaskWithTopControls(IWorkflowArgs args)
            : base(args)
        {
        }

        protected virtual int NumberOfTopControls
        {
            get { return 0; }
        }

        protected virtual bool DelayRefresh
        {
            get { return false; }
        }

        protected virtual bool Is3DView
        {
            get { return false; }
        }

        public virtual double SearchRadius
        {
            get { return 0.0; }
        }

        public virtual bool ShouldEnableTapAndHold
        {
            get { return false; }
        }

        public virtual bool ShouldCancelWorkflow()
        {
            return true;
        }

        protected virtual void OnInit()
        {
        }

        protected virtual void OnDestroy()
        {
        }

        protected virtual void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
        }

        protected virtual void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
        }

        protected virtual void OnUpdateThirdTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
        }

        protected virtual void OnTapAndHold(NLLocation tapLoc)
        {
        }

        protected virtual bool HasXSectionButton()
        {
            return false;
        }

        protected virtual bool HasVProfileButton()
        {
            return false;
        }

        protected virtual bool HasZoomToHereButton()
        {
            return false;
        }

        protected virtual EntryItemList<NLSmartBitmap> GetHelpIconList()
        {
            return null;
        }

        protected virtual void OnUpdateXSectionObjects(IMapTemporaryDB mapTempDB)
        {
        }

        protected virtual void OnLeftButton(KeyEventArgs e)
        {
        }

        protected virtual void OnRightButton(KeyEventArgs e)
        {
        }

        protected virtual void OnKeyPlus(KeyEventArgs e)
        {
        }

        protected virtual void OnKeyMinus(KeyEventArgs e)
        {
        }

        protected virtual void OnCtrlGPressed(KeyEventArgs e)
        {
        }

        protected virtual void OnCtrlKPressed(KeyEventArgs e)
        {
        }

        protected virtual void OnCtrlLPressed(KeyEventArgs e)
        {
        }

        protected virtual void OnNewMapPoint(System.Drawing.Point point, ref bool handled)
        {
        }

        /// <summary>Builds the panel: OnInit, then the map and the top controls.</summary>
        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            OnInit();
            if (CurrentMap != null)
            {
                OnInitMap(CurrentMap);
            }

            return true;
        }

        protected override void OnDestroyPanel()
        {
            OnDestroy();
        }
    }
}
