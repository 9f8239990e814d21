using System;
using System.Collections.Generic;
using System.Linq;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This class is used to create boundary line in map
    /// it will:
    /// 1. tap on the map to input valid points
    /// 2. drag the map around and tap to input more points
    /// 3. input a line name to finish the boundary
    /// </summary>
    public class CreateBoundaryOnMapTask : MapBasedWorkflowTaskWithTopControls
    {  
        protected UInt32 m_SelectedPointTypes; // The flags that tells which kind of point the user might want to tap

        //
        // UICreateBoundaryOnMap top controls
        //
        IGCStaticTextControl topCtlDirection; // display the "Define outer boundary" information on the top control line
        IGCStaticTextControl topCtlLineName; // display the new line name
        IGCEditableTextControl topCtlLineNameEdit; // display and edit the line name
        IGCBitmapButtonControl topCtlButtonUndo; // Right control, an undo button for the last point

        //
        // Work data
        //
        protected List<IGCPoint> m_Points; // all the points in this polyline
        protected MapPolyline m_MapPolyline; // MapPolyline used to display
        protected List<MapPoint> m_MapPoints; // all the points in the m_MapPolyline

        protected override int NumberOfTopControls
        {
            get { return 2; }
        }

        /// <summary>
        /// The constructor for this class
        /// </summary>
        /// <param name="args">workflow arguments, including SelectedPointTypes</param>
        public CreateBoundaryOnMapTask(IWorkflowArgs args) : base (args)
        {
            m_Points = new List<IGCPoint>();

            m_MapPolyline = new MapPolyline();
            m_MapPolyline.Color = System.Drawing.Color.Red;
            m_MapPolyline.SelectFlag = true;

            m_MapPoints = new List<MapPoint>();

            //
            // Set the right control button text
            //
            SetActionButtonText(SCS900Strings.Btn_Create);
        }

        /// <summary>
        /// This is for task navigation
        /// </summary>
        public override NLSmartString TaskName
        {
            get { return SCS900Strings.Task_CreateBoundary; }
        }

        /// <summary>
        /// This event handler will be called when this task is initialized
        /// </summary>
        protected override void OnInit()
        {
        }

        /// <summary>
        /// This event handler will be called before this task is destroyed,
        /// No need to delete WinForm controls
        /// </summary>
        protected override void OnDestroy()
        {
            topCtlDirection = null;
            topCtlLineNameEdit = null;
            topCtlButtonUndo = null;
        }

        /// <summary>
        /// This event handler will be called when the user clicked on the Cancel button
        /// </summary>
        protected override void OnCancel()
        {
        }

        /// <summary>
        /// This event handler will be called after the top control has been created.
        /// Add UI subcontrols to topControl
        /// <param name="topControl">Read: the main UI control; </param>
        /// </summary>
        protected override void OnUpdateFirstTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            if (topCtlDirection == null)
            {
                topCtlDirection = UIFactory.CreateStaticTextControl();
                topCtlDirection.StaticText = SCS900Strings.Workflow_DefineOuterBoundary;
            }
            topControl.AddLeftControl(topCtlDirection);
        }

        /// <summary>
        /// This event handler will be called after the second top control has been created.
        /// Add UI subcontrols to topControl
        /// <param name="topControl">Read: the main UI control; </param>
        /// </summary>
        protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
        {
            m_SelectedPointTypes =  (UInt32)Args.GetData("SelectedPointTypes");

            if (topCtlLineName == null)
            {
                topCtlLineName = UIFactory.CreateStaticTextControl();
                topCtlLineName.StaticText = (NLSmartString)SCS900Strings.ValueLabelFormat(SCS900Strings.Lbl_LineName);
            }
            topControl.AddLeftControl(topCtlLineName);

            if (topCtlButtonUndo == null)
            {
                topCtlButtonUndo = UIFactory.CreateBitmapButtonControl(UIBitmapButton.UndoLast);
                topCtlButtonUndo.Click += new EventHandler(OnLeft_Click);
            }
            topControl.AddRightControl(topCtlButtonUndo);

            if (topCtlLineNameEdit == null)
            {
                topCtlLineNameEdit = UIFactory.CreateEditableTextControl();
                topCtlLineNameEdit.ValueWidthType = UIControlWidthType.AutoWidth;
                topCtlLineNameEdit.AutoWidth = 40;
            }
            topControl.AddRightControl(topCtlLineNameEdit);
        }

        /// <summary>
        /// Add this method to hide zoom to here button on the top 2nd controls
        /// </summary>
        protected override bool HasZoomToHereButton()
        {
            return false;
        }

        /// <summary>
        /// Add this method to hide cross section button on the top 2nd controls
        /// </summary>
        protected override bool HasXSectionButton()
        {
            return false;
        }

        /// <summary>
        /// Add this method to hide vertical profile button on the top 2nd controls
        /// </summary>
        protected override bool HasVProfileButton()
        {
            return false;
        }

        /// <summary>
        /// check if this new line self-intersects with the line point by point
        /// </summary>
        protected bool SelfIntersect(IGCPoint point)
        {
            for (int i = 0; i < m_Points.Count - 2; i++)
            {
                NLLocation loc;
                if (NLMath.LineXLine(m_Points[i].Location, m_Points[i + 1].Location, point.Location, m_Points[m_Points.Count - 1].Location, out loc, true))
                {
                    if (i == 0 && point.Location.Inverse(m_Points[0].Location).IsZeroDistance())
                        continue;
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// check if this line would cross an existing boundary
        /// </summary>
        protected bool CrossExistingBoundaries(IGCPoint point)
        {
            using (IEnumerator<IGCPolyline> ipa = SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), 10 /* Set an artificial high number */).GetEnumerator())
            {
                while (ipa.MoveNext())
                {
                    IGCPolyline polyline = ipa.Current;
                    for (int i = 0; i < polyline.SegmentCount; i++)
                    {
                        IGCSegment segment = polyline.GetSegment(i);
                        NLLocation loc;
                        if (NLMath.LineXLine(segment.Point1.Location, segment.Point2.Location, point.Location, m_Points[m_Points.Count - 1].Location, out loc, true))
                            return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// This event handler will be called when the user taps on the screen
        /// </summary>
        /// <param name="loc"> the new tapped location </param>
        /// <param name="handled"> the result </param>
        protected override void OnNewMapPosition(NLLocation loc, ref bool handled)
        {
#region Check whether the first and last points are the same and checked it clsoed but new tap again
            if (m_Points.Count > 1 && m_Points.Last().Location.Inverse(m_Points[0].Location).IsZeroDistance())
            {
                handled = true;
                base.ShowErrorMessage(SCS900Strings.Err_BoundaryLineAlreadyClosed);
                return;
            }
#endregion

            int sizePixel;
            // This is for ipad which is small in screen resolution
            if (string.Compare(GCDocumentManager.Instance.Application.PlatformInternalName, "iPad") == 0)
                sizePixel = 30;
            else
                sizePixel = 24;

            IEnumerator<IGCPoint> ie = SCS900ShapeObjectDB.Instance.SelectPoints(loc.x, loc.y, CurrentMapControl.DeviceDistanceToView(sizePixel), m_SelectedPointTypes).GetEnumerator();
            List<IGCPoint> selectedPoints = new List<IGCPoint>(20);
            while (ie.MoveNext())
            {
                selectedPoints.Add(ie.Current);
            }

            // if no points found
            if (selectedPoints.Count < 1)
                return;

            IGCPoint p = selectedPoints[0];

            // Let the user choose when several points are near the tap
            if (selectedPoints.Count > 1)
            {
                IGCSimpleChoiceDialog choiceDialog = base.CurrentUIFactory.CreateSimpleChoiceDialog();
                foreach (IGCPoint candidate in selectedPoints)
                {
                    choiceDialog.AddChoiceWithLabel(candidate,
                        (NLSmartString)SCS900Strings.Lbl_PointWithElevationFormat((NLSmartString)NLSmartString.FromFixedText(candidate.Name),
                            Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(candidate.Location.z)));
                }
                choiceDialog.ShowDialog(base.CurrentUIFactory.GetActiveForm().WinForm);
                p = (IGCPoint)choiceDialog.Choice;
                if (p == null)
                    return;
            }

            bool isClosePolyline = false;
            if (m_Points.Count > 0)
            {
                // Check if we need to close the polyline 
                if (p.Location.Inverse(m_Points[0].Location).IsZeroDistance())
                {
                    if (m_Points.Count < 3)
                    {
                        base.ShowErrorMessage(SCS900Strings.Err_BoundaryLineClosedWithFewPoints);
                        return;
                    }

                    if (base.ShowMessageBox(SCS900Strings.Msg_CloseBoundary, MessageBoxType.YesNo)
                        != MessageBoxResultType.Yes)
                    {
                        return;
                    }
                    else
                    {
                        isClosePolyline = true;
                    }
                }

                // Check if the boundary part exists
                if (!isClosePolyline && m_Points.Count >= 3)
                {
                    if (m_Points.Contains(p) || SelfIntersect(p))
                    {
                        base.ShowErrorMessage(SCS900Strings.Err_BoundaryLineCrossItself);
                        return;
                    }
                }

                if (m_Points.Count >= 1)
                {
                    // Check if the boundary cross any existing boundaries
                    if (CrossExistingBoundaries(p))
                    {
                        base.ShowErrorMessage(SCS900Strings.Err_BoundaryLineCrossAnotherLine);
                        return;
                    }
                }
            }

            // Add the point to the polygon
            m_MapPolyline.AddPoint(p.Location);
            MapPoint mp = new MapPoint();
            mp.Location = p.Location;
            mp.SelectFlag = true;
            m_MapPoints.Add(mp);
            mp.Color = System.Drawing.Color.Red;
            mp.PointWidth = 5;
            mp.SelectedWidth = 5;

            // Add the point to polyline
            m_Points.Add(p);

            // Display the polyline on the map
            UpdatePlanObjects();

            handled = true;

            if (isClosePolyline)
            {
                // After polyline closed, we need to name the polyline, as user normally wants to create more polylines
                this.PostOKEvent();
            }
        }

        protected void RegenerateMapObjects()
        {
            m_MapPolyline = new MapPolyline();
            m_MapPolyline.Color = System.Drawing.Color.Red;
            m_MapPolyline.SelectFlag = true;

            m_MapPoints.Clear();

            foreach (IGCPoint p in m_Points)
            {
                m_MapPolyline.AddPoint(p.Location);
                MapPoint mp = new MapPoint();
                mp.Location = p.Location;
                mp.SelectFlag = true;
                m_MapPoints.Add(mp);
                mp.Color = System.Drawing.Color.Red;
                mp.PointWidth = 5;
                mp.SelectedWidth = 5;
            }

            // Display the polyline on the map
            UpdatePlanObjects();
        }

        void OnLeft_Click(object sender, EventArgs info)
        {
            // Remove the last point
            if (m_Points.Count > 0)
            {
                m_Points.RemoveAt(m_Points.Count - 1);

                RegenerateMapObjects();
            }
        }

        /// <summary>
        /// This event handler will be called when there is information about
        /// the planned objects to display
        /// </summary>
        /// <param name="mapTempDB">display data manager</param>
        protected override void OnUpdatePlanObjects(IMapTemporaryDB mapTempDB)
        {
            foreach (MapPoint mp in m_MapPoints)
            {
                mapTempDB.AddTempObject(mp);
            }

            mapTempDB.AddTempObject(m_MapPolyline);
        }

        /// <summary>
        /// This event handler is called to validate input data;
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            return true;
        }

        /// <summary>
        /// This event handler creates the boundary polyline from the tapped points.
        /// </summary>
        /// <returns> Return true to finish this workflow task</returns>
        protected override bool OnAction()
        {
#region Check whether the name for the polyline is valid
            if (topCtlLineNameEdit.ValueText.IsEmpty())
            {
                MessageBoxResultType result = base.ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
                return false;
            }
#endregion
#region Check whether the points are valid
            for (int i = m_Points.Count; i < 3; i++)
            {
                MessageBoxResultType result = base.ShowErrorMessage(SCS900Strings.Err_Need3Pts);
                return false;
            }
#endregion

#region Check whether the polyline name is unique
            IGCPolyline line = SCS900ShapeObjectDB.Instance.GetLineByName(topCtlLineNameEdit.ValueText.ToString());
            if (line != null)
            {
                this.ShowErrorMessage(SCS900Strings.Err_LineDescMustBeUnique);
                return false;
            }
#endregion

#region Check whether there need to close the polyline
            // Check if we need to close the polyline
            if (!m_Points.Last().Location.Inverse(m_Points[0].Location).IsZeroDistance())
            {
                // if selfIntersect the polyline
                if (SelfIntersect(m_Points[0]))
                {
                    base.ShowErrorMessage(SCS900Strings.Err_BLineCannotBeClosedAsCrossSelf);
                    return false;
                }

                if (CrossExistingBoundaries(m_Points[0]))
                {
                    base.ShowErrorMessage(SCS900Strings.ErrBLineCannotBeClosedAsCrossLines);
                    return false;
                }
                
                m_Points.Add(m_Points[0]);
            }
#endregion

            IGCAlignmentBasedMap map = CurrentMap as IGCAlignmentBasedMap;
            IGCMapBatchedUpdateDrawing batch = map.CreateJobUpdator();
            try
            {
                batch.StartUpdateDrawing(null);
                // Create the polyline
                IGCPolyline block = SCS900ShapeObjectDB.Instance.CreateJobPolyline();

                // create the polyline attribute map
                IShapeAttributeMap m = SCS900ShapeObjectDB.Instance.CreateAttributeMap(block);
                m[PolylineAttributes.Description] = topCtlLineNameEdit.ValueText.ToString();
                m[PolylineAttributes.StartStation] = (double)0.0;
                m[PolylineAttributes.CreatedTime] = System.DateTime.Now;
                m[PolylineAttributes.FirstPointName] = m_Points[0][PointAttributes.Name];
                m[PolylineAttributes.DataGroup] = jobDataGroup.FeatureLine;

                SCS900ShapeObjectDB.Instance.SetAttributeValues(block, m);

                SCS900ShapeObjectDB.Instance.AddJobPolyline(block);

                // Combine them;
                IGCPoint start = m_Points[0];
                for (int i = 1; i < m_Points.Count(); ++i)
                {
                    IGCPoint end = m_Points[i];

                    // Create the segment
                    block.AddSegment(SCS900ShapeObjectDB.Instance.CreateLineSegment(block, start, end, true));

                    start = end;
                }

                batch.FinishUpdateDrawing();
            }
            finally
            { 
                if(batch != null)
                   batch.Dispose();
            }

            return true;
        }

        /// <summary>
        /// Process tap and hold.One tap and hold menu popup list was tapped
        /// </summary>
        /// <param name="id">Selected menu item id</param>
        /// <param name="tappedObject">Additional information</param>
        /// <param name="locTap">Tap and hold location for this task</param>
        /// <returns>Return true if needs to send cancel event Vice versa.</returns>
        protected bool TapHoldProcess(int id, object tappedObject, NLLocation locTap)
        {
            return TapHoldHelper.WorkflowProcessTapAndHold(id, tappedObject, locTap, base.CurrentUIFactory, m_mapManager,
                                () => SendCancelEvent(), (wf) => ExecuteWorkflow(wf), null);
        }

        protected virtual bool EnableTapHoldOperation(int id, object tappedObject)
        {
            if (id == TapHoldHelper.constStakeLine)
                return false;

            if (id == TapHoldHelper.constStakePoint)
                return false;

            if (id == TapHoldHelper.constCheckLine)
                return false;

            if (id == TapHoldHelper.constCheckPoint)
                return false;

            if (id == TapHoldHelper.constContinueMeasuring)
                return false;

            if (id == TapHoldHelper.constStakeoutRoadway)
                return false;

            if (id == TapHoldHelper.constStakeRoadSurface)
                return false;

            if (id == TapHoldHelper.constStakeNonRoadSurface)
                return false;

            return true;
        }

        /// <summary>
        /// Base task can implement this method to respond to map tap and hold event
        /// </summary>
        /// <param name="tapLoc">The selected map location</param>
        protected override void OnTapAndHold(NLLocation tapLoc)
        {
            TapHoldHelper.onTapAndHold(tapLoc, null, base.CurrentMapControl.MapFrame, base.CurrentUIFactory,
                                                        TapHoldProcess, EnableTapHoldOperation);
        }
    }
}
