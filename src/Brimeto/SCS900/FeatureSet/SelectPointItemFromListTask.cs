/*
 * Lists the points from the shape-object database in a ten-row list showing name, code, two plan
 * coordinates and elevation, and stores the chosen point under the shared SelectedPoint key.
 * OnCreatePanel builds the list and runs PopulatePoints through PerformCommandAction with a
 * loading message. OnValidateData later reads the selected row's tag. The list control field is
 * shared by these steps, so the panel must be created before validation runs.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Data.DataManagement;
using System.Windows.Forms;
using Brimeto.SCS900.Tools;
using WorkflowArgs = Brimeto.SCS900.Framework.WorkflowArgs;

namespace Brimeto.SCS900.FeatureSet
{
    public class SelectPointItemFromListTask : WorkflowPanelTask
    {
        public SelectPointItemFromListTask(IWorkflowArgs args)
            : base(args)
        {    
        }

        public override NLSmartString TaskName
        {
            get
            {
                return SCS900Strings.Item_Point;
            }
        }

        protected override bool OnAction()
        {
            return true;
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            m_listBoxControl = UIFactory.CreateListBoxControl();
            // A CoordinateOrder of 1 puts Northing before Easting, and any other value puts
            // Easting first. PopulatePoints repeats the same test so that the cells line up with
            // these headers.
            bool view3D = WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1;

            m_listBoxControl.ColumnHeaders
                = new List<INLFormattableSmartString>(new NLSmartString[] {
                            SCS900Strings.Column_PointName,
                            SCS900Strings.Column_PointCode,
                            view3D ? SCS900Strings.Lbl_Northing : SCS900Strings.Lbl_Easting,
                            view3D? SCS900Strings.Lbl_Easting : SCS900Strings.Lbl_Northing,   
                            SCS900Strings.Lbl_Elevation
                        });

            m_listBoxControl.ViewableRowCount = 10;
            //Add the list box control to the panel
            panel.AddControl(m_listBoxControl);

            PerformCommandAction(PopulatePoints, SCS900Strings.Wait_Loading, true);

            return true;
        }
        protected IGCListBoxControl m_listBoxControl;

        void PopulatePoints(WorkflowCommand command)
        {
            bool view3D = WorkflowArgs.OpenWOWorkflowArgs.CoordinateOrder.IntValue == 1;
            // Passes empty extents and the spatial reference id from shared data; the unboxing
            // cast needs that data to hold a uint.
            var allPoints = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), (uint)GetData(CrossDataKeys.IGCSRSID));
            if (!allPoints.Any())
            {
                // An empty database leaves the list with no rows, so OnValidateData later accepts
                // without storing a point.
                return;
            }

            m_listBoxControl.BeginUpdate();
            IGCPoint point = GetData(CrossDataKeys.SelectedPoint) as IGCPoint;

            // Sorts by name, with unnamed points first.
            var sortedPoints = allPoints.OrderBy(p => p, new ComparePoints());
            List<IGCPoint> points = sortedPoints.ToList();
            // May replace each point with an OfficeTempControlPoint wrapper whose Point holds the
            // original object. The selection match below and OnValidateData both unwrap through
            // it.
            points = points.ConvertAll(OfficeTempControlPoint.ConverterPointToOfficeTempPointIfNeeded);
  
            // Counts only the rows actually added, so it matches the list's row index; skipped
            // points do not advance it.
            int tIndex = 0;

            foreach (var p in points)
            {
                if (p == null) continue;

                bool igcPointExcludeModelOutFlagFlag = ((bool)GetData(CrossDataKeys.HasPointExcludeModelOutFlag));
                // When the flag is false, points with a 1D location are left out of the list.
                if (igcPointExcludeModelOutFlagFlag == false && p.Location.Is1d()==true) continue;

                NLSmartString pointName = NLSmartString.FromFixedText((string)p[PointAttributes.Name]);
                NLSmartString pointCode = NLSmartString.FromFixedText((string)p[PointAttributes.Description]);
                // row1 is northing taken from y and row2 is easting taken from x.
                NLSmartString row1 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Northing).ToString(p.Location.y);
                NLSmartString row2 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Easting).ToString(p.Location.x);
                NLSmartString row3 = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Elevation).ToString(p.Location.z);

                m_listBoxControl.AddRow(new INLFormattableSmartString[]
                        {
                        pointName,
                        pointCode,
                        view3D ? row1 : row2,
                        view3D ? row2 : row1,
                        row3
                        }, p);

                if (point != null)
                {
                    // Matches the earlier selection either directly or through a wrapper around
                    // it. If several rows match, the last one stays selected.
                    if (point == p || (p is OfficeTempControlPoint && ((OfficeTempControlPoint)p).Point == point))
                    {
                        m_listBoxControl.SelectedIndex = tIndex;
                    }
                }
                tIndex++;
                // After rows 100, 200 and so on, pending window messages are pumped so the
                // progress display can redraw. This only happens when the method runs as a
                // command.
                if (tIndex % 100 == 0 && command != null)
                {
                    //allow progress bar to update.   
                    System.Windows.Forms.Application.DoEvents();
                }
            }

            // Closes the BeginUpdate above; the early return for an empty result happens before
            // BeginUpdate.
            m_listBoxControl.EndUpdate();
            RefreshPanelDisplay();
            GC.Collect();

        }

        /// <summary>
        /// An empty list validates as true without setting a point. A non-empty list with no
        /// selection fails with a null message. Otherwise any wrapper is unwrapped before the point
        /// is stored.
        /// </summary>
        protected override bool OnValidateData(out NLSmartString errorMsg)
        {
            errorMsg = null;
            if (m_listBoxControl.RowCount > 0)
            {
                INLFormattableSmartString selected = m_listBoxControl.SelectedItem;
                if (selected == null)
                {
                    return false;
                }
                object igcSRSID = GetData(CrossDataKeys.IGCSRSID);
                IGCPoint point = m_listBoxControl.SelectedItemTag as IGCPoint;
                if ((point is OfficeTempControlPoint) == true)
                {
                    point = ((OfficeTempControlPoint)point).Point;
                }

                if (igcSRSID != null)
                {
                    // Searches the database again for the same object by reference. If no match is
                    // found, SelectedPoint keeps its previous value.
                    IEnumerable<IGCPoint> shapeObjects = SCS900ShapeObjectDB.Instance.GetAllPoints(new NLExtents(), (uint)igcSRSID);
                    foreach (var shapeObject in shapeObjects)
                    {
                        if (shapeObject == point)
                        {
                            SetData(CrossDataKeys.SelectedPoint, shapeObject);
                            break;
                        }
                    }
                }
                else
                {
                    SetData(CrossDataKeys.SelectedPoint, point);
                }

            }
            return true;
        }

        /// <summary>
        /// Orders points by Name, with null names sorting first. For example, null, "A1" and "B2"
        /// end up in that order; two null names compare equal.
        /// </summary>
        public class ComparePoints : IComparer<IGCPoint>
        {
            public int Compare(IGCPoint p1, IGCPoint p2)
            {
                if (p1.Name == null && p2.Name == null)
                {
                    return 0;
                }
                if (p1.Name == null)
                {
                    return -1;
                }
                if (p2.Name == null)
                {
                    return 1;
                }
                return p1.Name.CompareTo(p2.Name);

            }
        }
    }
}
