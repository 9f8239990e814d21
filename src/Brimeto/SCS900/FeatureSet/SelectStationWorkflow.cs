/*
 * Builds a station-selection workflow around a single SelectStationTask and supplies a map overlay
 * that draws a target marker. The task serves as both the first and the last step.
 * LocationDrawOperations draws the GUI settings' target image centred on a world location, but
 * only when that location is valid and inside the drawer's clip rectangle. The overlay provides no
 * input handler.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectStationWorkflow : FeaturePanelBasedWorkflow
    {
        //----------------------------------------------------------------
        public override NLSmartString WorkflowName
        {
            get { return SCS900Strings.Task_SelectLineStation; }
        }

        public SelectStationWorkflow(IWorkflowArgs args)
            : base( args )
        {
            // The same instance is registered as both initial and final task, so the workflow has
            // exactly one step.
            SelectStationTask selectStationTask = new SelectStationTask(Args);
            AddInitialTask(selectStationTask);
            SetFinalTask(selectStationTask);
        }

    }//public class SelectStationWorkflow : FeaturePanelBasedWorkflow

    // LocationDrawOperations
    public class LocationDrawOperations : Brimeto.SCS900.Framework.Map.IGCMapGraphicDrawOperations
    {
        #region Properties
        public NLLocation CurrentLocation { get; set; }
        public bool GpsMode { get; set; }
        public Brimeto.SCS900.Framework.Position.MEASUREMODE MeasureMode { get; set; }
        #endregion //Properties
        #region Constructors
        public LocationDrawOperations(NLLocation location, Brimeto.SCS900.Framework.Position.MEASUREMODE measureMode, bool bGps)
        {
            CurrentLocation = location;
            GpsMode = bGps;
            MeasureMode = measureMode;
        }
        #endregion //Constructors

        #region Methods
        private NLSmartBitmap GetTargetImage()
        {
            return Brimeto.SCS900.Map.MainMapClass.theGUISettings.GetTargetImage();
        }
        #endregion
        #region IGCMapGraphicDrawOperations Members

        public void Draw(Brimeto.SCS900.Framework.Map.IGCMapGraphicDrawer drawer)
        {
            if (this.CurrentLocation != null && this.CurrentLocation.IsValid())
            {
                NLExtents clippingArea = drawer.GetTransformer().GetClipRect();
                // Locations outside the clip rectangle are skipped, so nothing is drawn
                // off-screen.
                if (clippingArea.IsPointWithinExtents(CurrentLocation))
                {
                    System.Drawing.Point vLocPoint;
                    drawer.GetTransformer().WorldToDevice(CurrentLocation, out vLocPoint);
                    // The device point is shifted from buffer space to the drawer's offset, then
                    // moved back by half the image size to centre the marker. Example: device
                    // point (200,150), buffer origin (0,0), offset (0,0), and a 32x32 image give a
                    // draw position of (184,134). The half sizes use integer division.
                    this.GetTargetImage().DrawTransparent(drawer.GetDrawingSurface(),
                    (vLocPoint.X - drawer.GetTransformer().GetBufferDeviceX() + drawer.GetOffsetX() - this.GetTargetImage().Width / 2),
                    (vLocPoint.Y - drawer.GetTransformer().GetBufferDeviceY() + drawer.GetOffsetY() - this.GetTargetImage().Height / 2),
                    false);
                }
            }
        }

        public Brimeto.SCS900.Framework.Map.IGCMapInputHandler InputHandler
        {
            // Returning null means this overlay only draws and does not take map input.
            get { return null; }
        }
        #endregion
    }

}//namespace Brimeto.SCS900.FeatureSet
