/*
 * Builds a triangulated measured surface from the job's survey data and collects 3D map markers,
 * running as an asynchronous command whose cancel is disabled. OnStart shows a wait message,
 * OnExecute calls BuildMeasureSurface and then LoadData, and OnFinish shows any error that
 * BuildMeasureSurface left in errorMsg. The exported TTM path and the marker list reach later
 * steps only through Args, under MEASURED_SURFACE_PATH and DESGIN_POINTS.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SCS900SurfaceUnmanaged;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.MapObjects;
using Brimeto.SCS900.Resources;
using System.Collections;
using Brimeto.SCS900.Data.JobData;

internal class GenerateMeasuredSurfaceCommand : AsynchronousCommand
{


    /// <summary>
    /// Set by OnExecute through BuildMeasureSurface and read by OnFinish; stays null when the
    /// surface builds and exports without error.
    /// </summary>
    NLSmartString errorMsg;

    /// <summary>
    /// Cancel is disabled here and, through HideCancelButton, its button is hidden while the
    /// surface is built.
    /// </summary>
    public override bool IsCancelEnabled
    {
        get
        {
            return false;
        }
    }


    public override bool HideCancelButton
    {
        get
        {
            return true;
        }
    }


    public GenerateMeasuredSurfaceCommand(WorkflowPanelTask task)
        : base(task)
    {

    }
    protected override bool OnStart()
    {
        // The wait message reuses the loading-design-surface string that also serves as the
        // workflow and task name.
        UpdateWaitMessageBox(SCS900Strings.Wait_LoadingDesignSurface);
        return true;
    }


    /// <summary>
    /// Returns true with the exported file path on success; on false, errMessage holds the reason
    /// and outFile is either null or a path that the export did not complete.
    /// </summary>
    private bool BuildMeasureSurface(out string outFile, out NLSmartString errMessage)
    {
        outFile = null;

        errMessage = null;

        try
        {
            NativeToolPakCOM toolPack = new NativeToolPakCOM();

            SCS900TMSurfaceLayer TMSurface = null;

            try
            {
                // Only the first design-boundary polyline that is a GCJobPolyline is used; any
                // others are ignored, and without one no boundary is set on the surface.
                GCJobPolyline designBoundary = null;
                foreach (IGCPolyline itLoop in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), (uint)GCLineStringTypes.SURVEY_DESIGN_BOUNDARY))
                {
                    if (itLoop is GCJobPolyline)
                    {
                        designBoundary = itLoop as GCJobPolyline;
                        break;
                    }
                }

                //*****************
                //**  Initialize
                //*****************

                int nHintPointNumber = 0;

                // The hint counts classification points plus every vertex of survey-point
                // polylines, e.g. 10 points and two 3-vertex polylines give 16, which is passed to
                // Initialize as 80.
                nHintPointNumber += SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), (uint)GCPointTypes.SURVEY_CLASSIFICATION).Count();

                foreach (IGCPolyline itPoly in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), (uint)GCLineStringTypes.SURVEY_POINTS))
                {
                    nHintPointNumber += itPoly.PointCount;
                }

                // -1 is passed when no road document is loaded; otherwise GetRoadDoc is called a
                // second time to read its ContextId.
                int nJobContext = -1;

                if (SCS900ShapeObjectDB.Instance.GetRoadDoc() != null)
                    nJobContext = SCS900ShapeObjectDB.Instance.GetRoadDoc().ContextId;

                toolPack.Initialize(nHintPointNumber * 5, nJobContext);


                //*********************
                //** Make TIN surface
                //*********************

                TMSurface = new SCS900TMSurfaceLayer(null, 28, 17);

                List<NLLocation> boundaryLoc = new List<NLLocation>();

                if (designBoundary != null)
                {

                    for (int i = 0; i < designBoundary.PointCount; ++i)
                    {
                        boundaryLoc.Add(designBoundary.GetPoint(i).Location);
                    }
                    // Closes the ring by appending the first vertex when the last one lies more
                    // than 0.0001 from it, so an already closed boundary is not doubled.
                    if (boundaryLoc[0].Inverse(boundaryLoc.Last()) > 0.0001)
                        boundaryLoc.Add(boundaryLoc[0]);

                    TMSurface.SetBoundary(boundaryLoc, true);

                }

                foreach (IGCPoint pLoop in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), (uint)GCPointTypes.SURVEY_CLASSIFICATION))
                {
                    TMSurface.AddVertex(pLoop.Location.x, pLoop.Location.y, pLoop.Location.z);
                }

                foreach (IGCPolyline polyLoop in SCS900ShapeObjectDB.Instance.GetPolylines(new NLExtents(), (uint)GCLineStringTypes.SURVEY_BREAKLINES))
                {
                    // Polylines with fewer than two vertices form no segment. Below, vertices
                    // within 0.0001 of the current start are skipped without moving the start, so
                    // A, B (0.00005 from A), C yields the single breakline A to C.
                    if (polyLoop.PointCount < 2)
                        continue;
                    IGCPoint pStart = polyLoop.GetPoint(0);

                    for (int iii = 1; iii < polyLoop.PointCount; ++iii)
                    {
                        IGCPoint pEnd = polyLoop.GetPoint(iii);

                        if (pEnd.Location.Inverse(pStart.Location) < 0.0001)
                            continue;
                        TMSurface.AddBreakLine(pStart.Location.x, pStart.Location.y, pStart.Location.z,
                                                pEnd.Location.x, pEnd.Location.y, pEnd.Location.z);
                        pStart = pEnd;
                    }
                }

                // Boundary edges, including the closing edge appended above, are also added as
                // breaklines, using the same 0.0001 skip rule as survey breaklines.
                if (boundaryLoc.Count > 1)
                {
                    NLLocation lStart = boundaryLoc[0];

                    for (int j = 1; j < boundaryLoc.Count; ++j)
                    {
                        NLLocation lEnd = boundaryLoc[j];

                        if (lStart.Inverse(lEnd) < 0.0001)
                            continue;
                        TMSurface.AddBreakLine(lStart.x, lStart.y, lStart.z,
                                                lEnd.x, lEnd.y, lEnd.z);
                        lStart = lEnd;
                    }
                }


                //*********************
                //** Triangulate
                //*********************

                if (TMSurface.TriangulateSurface(designBoundary != null) == false)
                {
                    errMessage = SCS900Strings.Err_FailedToCreateMeasuredSurface;
                    return false;
                }
                //*********************
                //** Generate output
                //*********************

                {

                    toolPack.OutputPRO(@"C:\surface.pro");
                    // Output goes to the Windows temp folder, or to C:\ when that comes back
                    // empty; an existing MeasureSurface.ttm is deleted first so the export writes
                    // a new file.
                    string path = SCS900SurfaceUnmanagedLib.GetWindowTempFolder().GetText();
                    if (string.IsNullOrEmpty(path)==true)
                        path = @"C:\";
                    outFile = Path.Combine(path, "MeasureSurface.ttm");
                    if (File.Exists(outFile))
                        File.Delete(outFile);

                    if (TMSurface.ExportToTTM(outFile) == false)
                    {
                        errMessage = SCS900Strings.Err_FailedToSaveToFile;
                        return false;
                    }
                }
            }
            finally
            {
                // Runs on every exit, including the early false returns, so both native objects
                // are disposed; TMSurface is null-checked because an exception can occur before it
                // is constructed.
                if (TMSurface != null)
                    TMSurface.Dispose();

                toolPack.Dispose();
            }

            return true;
        }
        catch
        {
            // Any exception from setup, triangulation or file handling is reported as a save
            // failure and returns false.
            errMessage = SCS900Strings.Err_FailedToSaveToFile;
            return false;
        }
    }

    /// <summary>
    /// Both outputs stay MissingValue and false is returned when either location is invalid. Only
    /// the inverse distance decides the result, strictly below HorizontalTolerance; vertOffset is
    /// filled only when both points are 3D and does not affect the return value.
    /// </summary>
    public static bool IsWithinStakeoutTolerance(NLLocation startPt, NLLocation endPt, out double inverseDist, out double vertOffset)
    {
        inverseDist = NLConstants.MissingValue;
        vertOffset = NLConstants.MissingValue;

        if (startPt.IsValid()
            && endPt.IsValid())
        {
            inverseDist = startPt.Inverse(endPt);

            if (startPt.Is3d() && (endPt.Is3d()))
                startPt.VerticalDistance(endPt, out vertOffset);
            else
                vertOffset = NLConstants.MissingValue;
        }
        else
        {
            return false;
        }


        return (inverseDist < StakeoutSettingArgs.HorizontalTolerance.DoubleValue);
    }

    /// <summary>
    /// Builds the 3D marker list from stakeout markers for staked design points, markers for 3D
    /// control points and one for the current station location, then stores it in Args.
    /// </summary>
    private void LoadData()
    {

        List<View3D_MapObject> mapObjList = new List<View3D_MapObject>();

        foreach (var point in SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents()))
        {
            IEnumerable<IGCPoint> stakePoints = MainMapClass.theShapeObjectDB.GetStakeoutPointsForDesignPoint(point);

            if (stakePoints.Count() > 0)
            {
                foreach (var stakePoint in stakePoints)
                {
                    // When HorizontalTolerance is not valid, no stakeout markers are added for
                    // this design point.
                    if (StakeoutSettingArgs.HorizontalTolerance.IsValid)
                    {

                        // Each marker sits at the design point's x and y but at the height of the
                        // last stakeout point, and its type reflects whether that last stakeout
                        // lies within horizontal tolerance of the design point.
                        NLLocation lastPoint = MainMapClass.theShapeObjectDB.GetLastStakeoutPointForDesignPoint(point).Location;
                        double distance;
                        double vertOffset;

                        bool withinTolerance = IsWithinStakeoutTolerance(point.Location, lastPoint, out distance, out vertOffset);

                        View3D_MapObjectTypes type;

                        if (withinTolerance)
                            type = View3D_MapObjectTypes.StakePointInTolerance;
                        else
                            type = View3D_MapObjectTypes.StakePointOutOfTolerance;

                        mapObjList.Add(new View3D_MapObject()
                        {
                            ObjectType = type,


                            Width3D = (float)View3DDispalySettingsArgs.StakeoutFlag3DWidth.DoubleValue,
                            X = (float)point.Location.x,
                            Y = (float)point.Location.y,
                            Z = (float)lastPoint.z
                        });
                    }
                }
            }
        }

        NLExtents search = new NLExtents();

        foreach (IGCPoint itmLoop in MainMapClass.theShapeObjectDB.GetControlPoints(search))
        {
           // Control points without a 3D location are left out, since the marker takes its Z from
           // the location.
           if(itmLoop.Location.Is3d())
            {
                NLLocation temp = itmLoop.Location;
                mapObjList.Add(new View3D_MapObject()
                {
                    ObjectType = View3D_MapObjectTypes.ControlPoint,


                    Width3D = (float)View3DDispalySettingsArgs.ControlPoint3DWidth.DoubleValue,
                    X = (float)temp.x,
                    Y = (float)temp.y,
                    Z = (float)temp.z
                });
            }

        }


        //***************
        //** Add stationer
        //***************

        NLLocation stationer = InstrumentsInterface.TheInstruments.GetCurrentStationLocation();

        // No station marker is added when no current station location is returned.
        if (stationer != null)
        {
            mapObjList.Add(new View3D_MapObject()
            {
                ObjectType = View3D_MapObjectTypes.TotalStation,


                Width3D = (float)View3DDispalySettingsArgs.TotalStation3DWidth.DoubleValue,
                X = (float)stationer.x,
                Y = (float)stationer.y,
                Z = (float)stationer.z
            });
        }

        // The list is stored even when it is empty.
        Args.SetData(ArgKeys.DESGIN_POINTS, mapObjList);
    }
    /// <summary>
    /// The surface path is stored only on success, but LoadData runs and true is returned either
    /// way, so markers are still produced and a failure shows only as the message OnFinish
    /// displays.
    /// </summary>
    protected override bool OnExecute()
    {
        string outFile;

        if (BuildMeasureSurface(out outFile, out errorMsg))
        {
            Args.SetData(ArgKeys.MEASURED_SURFACE_PATH, outFile);
        }

        LoadData();

        return true;
    }
    protected override bool OnFinish()
    {
        // Shows the error kept from OnExecute, if any; returns true so the command completes even
        // after a failure.
        if (errorMsg != null && (!errorMsg.IsEmpty()))
        {

            ShowErrorMessage(errorMsg);

        }
        return true;
    }
    protected override bool OnCancel()
    {
        return true;
    }
}
