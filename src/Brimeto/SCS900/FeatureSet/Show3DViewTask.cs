/*
 * A COGO task set up as a 3D surface viewer. It reports itself as a 3D view with one top control,
 * uses the 3D surface viewer label as its name and first row, leaves the second row empty and
 * supplies no data model. When the map is initialised, it first runs the base setup. It then reads
 * two optional workflow arguments, a measured surface file name and a list of initial 3D map
 * objects, and passes each one to the current map control.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class Show3DViewTask : BaseCogoTask
    {
        public override Brimeto.Notelib.NLSmartString TaskName
        {
            get { return SCS900Strings.Lbl_3DSurfaceViewer; }
        }

        protected override bool Is3DView
        {
            get { return true; }
        }

        protected override int NumberOfTopControls
        {
            get
            {
                return 1;
            }
        }

        protected override NLSmartString InitFirstRowText
        {
            get { return SCS900Strings.Lbl_3DSurfaceViewer; }
        }

        protected override NLSmartString InitSecondRowText
        {
            get { return NLSmartString.Empty; }
        }

        protected override ICogoModel DataModel
        {
            get { return null; }
        }

        protected override void OnInitMap(IGCMap map)
        {
            base.OnInitMap(map);

            //Update the 3d surface if it is passed in.
            string surfaceFileName = Args.GetData("MeasuredSurfaceFileName") as string;
            // A null or empty file name leaves the 3D panel's measured surface unchanged.
            if (!string.IsNullOrEmpty(surfaceFileName))
            {
                IGCPanel3DMapControl panel3DMapView = CurrentMapControl as IGCPanel3DMapControl;
                // A map control that is not a 3D panel gets neither argument, and no error is
                // raised.
                if (null != panel3DMapView)
                {
                    panel3DMapView.SetMeasuredSurfaceTTMFileName(surfaceFileName);
                }
            }

            List<View3D_MapObject> InitObjs = Args.GetData(View3D_MapObject.InitMapObjects) as List<View3D_MapObject>;
            // A missing argument, or one that is not a list of View3D_MapObject, leaves the
            // initial objects unset.
            if(InitObjs != null)
            {
                IGCPanel3DMapControl panel3DMapView = CurrentMapControl as IGCPanel3DMapControl;
                if (null != panel3DMapView)
                {
                    panel3DMapView.SetInitMapObjects(InitObjs);
                }
            }
        }

        public Show3DViewTask(IWorkflowArgs args)
            : base(args)
        {
            // The map takes the first focus, and the help button stays hidden for this viewer.
            InitialFocusOnMap = true;
            ShouldShowHelpButton = false;
        }
    }
}
