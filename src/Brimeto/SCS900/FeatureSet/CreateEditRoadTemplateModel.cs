using System;
using System.Collections.Generic;
using Brimeto.Notelib;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet.A3DXS.BCE.Impl
{
    /// <summary>
    /// The template of a road at its selected station, as the template editor edits it: the centre line
    /// node and, on each side, nodes each given by its horizontal and vertical offset from the node before
    /// it (outward), with a code, and the side's fill and cut tie slopes. One node is selected; new nodes
    /// go in after it (outward) and the nodes beyond move with it. Saved through the template editor.
    /// </summary>
    public class CreateEditRoadTemplateModel : ICogoModel, IMapModel
    {
        public delegate void OnNewSelectedNodeLocHandler(NLLocation point);

        /// <summary>Raised with the plan location of the node selected.</summary>
        public event OnNewSelectedNodeLocHandler OnNewSelectedNode;

        const double MISSING = NLConstants.MissingValue;

        class TemplateNode
        {
            public double HOffset;
            public double VOffset;
            public string Code;
        }

        /// <summary>The template as it is kept: left and right nodes from the centre out, and the tie slopes.</summary>
        class RoadTemplate
        {
            public List<TemplateNode> Left = new List<TemplateNode>();
            public List<TemplateNode> Right = new List<TemplateNode>();
            public double LeftFill = MISSING, LeftCut = MISSING, RightFill = MISSING, RightCut = MISSING;

            public RoadTemplate Clone()
            {
                RoadTemplate copy = (RoadTemplate)MemberwiseClone();
                copy.Left = Copy(Left);
                copy.Right = Copy(Right);
                return copy;
            }

            public static List<TemplateNode> Copy(List<TemplateNode> nodes)
            {
                return nodes.ConvertAll(n => new TemplateNode { HOffset = n.HOffset, VOffset = n.VOffset, Code = n.Code });
            }
        }

        RoadSelectionModel m_roadSelectionModel;
        IKeyInRoadTemplateEditor m_templateEditor;
        RoadTemplate m_template;
        RoadTemplate m_initialTemplate;
        Stack<RoadTemplate> m_undoSteps = new Stack<RoadTemplate>();
        bool m_bModified;

        // The selected node: its side (-1 left, 0 centre line, 1 right) and, on a side, its index from the centre out.
        int m_selectedSide;
        int m_selectedIndex;

        public CreateEditRoadTemplateModel(RoadSelectionModel roadSelectionModel, object mapControl, IKeyInRoadTemplateEditor templateEditor)
        {
            m_roadSelectionModel = roadSelectionModel;
            m_templateEditor = templateEditor;

            string name = null;
            IKeyInRoadTemplateStore store = templateEditor as IKeyInRoadTemplateStore;
            RoadTemplate held = store == null ? null : store.GetActiveTemplate(out name) as RoadTemplate;
            m_template = held == null ? new RoadTemplate() : held.Clone();
            m_initialTemplate = m_template.Clone();
            CurrentTemplateName = name;
        }

        public string CurrentTemplateName { get; private set; }

        /// <summary>The plan location of the centre line node.</summary>
        public NLLocation InitialSelectedLoc
        {
            get
            {
                IGCXSection roadXSection = m_roadSelectionModel == null ? null : m_roadSelectionModel.GetXSection();
                return roadXSection == null ? NLLocation.GetInvalidLoc() : roadXSection.StationLoc;
            }
        }

        public bool IsTemplateModified()
        {
            return m_bModified;
        }

        public bool IsCenterLineNodeSelected()
        {
            return m_selectedSide == 0;
        }

        public bool IsCenterLineNodeOnly()
        {
            return m_template.Left.Count == 0 && m_template.Right.Count == 0;
        }

        /// <summary>The template in the road's cross-section plane at the station (offsets right positive, elevations from the centre line's).</summary>
        public IGCXSection GetXSection()
        {
            IGCXSection roadXSection = m_roadSelectionModel == null ? null : m_roadSelectionModel.GetXSection();
            if (roadXSection == null)
            {
                return null;
            }

            double azimuth;
            m_roadSelectionModel.Alignment.GetStationAzimuth(m_roadSelectionModel.StationPoint, out azimuth);

            NLLocation center = roadXSection.StationLoc;
            List<NLLocation> points = new List<NLLocation>();
            points.Add(new NLLocation(0.0, center.z));
            AddSidePoints(points, m_template.Left, -1, center.z);
            AddSidePoints(points, m_template.Right, 1, center.z);
            return new GCXSection(roadXSection.Station, center, azimuth, points);
        }

        static void AddSidePoints(List<NLLocation> points, List<TemplateNode> nodes, int side, double elevation)
        {
            double offset = 0.0;
            foreach (TemplateNode node in nodes)
            {
                offset += side * node.HOffset;
                elevation += node.VOffset;
                points.Add(new NLLocation(offset, elevation));
            }
        }

        /// <summary>The tie slopes of the selected node's side (the right side's for the centre line); false if it has none.</summary>
        public bool GetCurrentTieSlopes(out double fillSlope, out double cutSlope)
        {
            bool left = m_selectedSide < 0;
            fillSlope = left ? m_template.LeftFill : m_template.RightFill;
            cutSlope = left ? m_template.LeftCut : m_template.RightCut;
            return fillSlope != MISSING || cutSlope != MISSING;
        }

        /// <summary>Sets the tie slopes of the selected node's side (of both sides for the centre line).</summary>
        public void SetCurrentTieSlopes(double fillSlope, double cutSlope)
        {
            double oldFill, oldCut;
            GetCurrentTieSlopes(out oldFill, out oldCut);
            bool bothSides = m_selectedSide == 0;
            if (oldFill == fillSlope && oldCut == cutSlope
                && (!bothSides || (m_template.LeftFill == fillSlope && m_template.LeftCut == cutSlope)))
            {
                return;
            }

            KeepUndoStep();
            if (m_selectedSide <= 0)
            {
                m_template.LeftFill = fillSlope;
                m_template.LeftCut = cutSlope;
            }
            if (m_selectedSide >= 0)
            {
                m_template.RightFill = fillSlope;
                m_template.RightCut = cutSlope;
            }
        }

        /// <summary>Puts a node the offsets out from the selected one (on the side asked for at the centre line) and selects it.</summary>
        public bool InsertNodeToSelectedNode(double hOffset, double vOffset, string code, bool toRightSide)
        {
            KeepUndoStep();
            int side = m_selectedSide != 0 ? m_selectedSide : (toRightSide ? 1 : -1);
            int index = m_selectedSide == 0 ? 0 : m_selectedIndex + 1;
            Side(side).Insert(index, new TemplateNode { HOffset = Math.Abs(hOffset), VOffset = vOffset, Code = code });
            Select(side, index);
            return true;
        }

        /// <summary>Takes the selected node out (the nodes beyond move in); the centre line stays.</summary>
        public bool DeleteSelectedNode()
        {
            if (m_selectedSide == 0)
            {
                return false;
            }

            KeepUndoStep();
            Side(m_selectedSide).RemoveAt(m_selectedIndex);
            if (m_selectedIndex == 0)
            {
                Select(0, 0);
            }
            else
            {
                Select(m_selectedSide, m_selectedIndex - 1);
            }
            return true;
        }

        public void CopyLeftSideToRightSide()
        {
            KeepUndoStep();
            m_template.Right = RoadTemplate.Copy(m_template.Left);
            m_template.RightFill = m_template.LeftFill;
            m_template.RightCut = m_template.LeftCut;
            if (m_selectedSide > 0)
            {
                Select(0, 0);
            }
        }

        public void CopyRightSideToLeftSide()
        {
            KeepUndoStep();
            m_template.Left = RoadTemplate.Copy(m_template.Right);
            m_template.LeftFill = m_template.RightFill;
            m_template.LeftCut = m_template.RightCut;
            if (m_selectedSide < 0)
            {
                Select(0, 0);
            }
        }

        /// <summary>Selects the node to the right of the selected one.</summary>
        public void SelectNextNode()
        {
            Step(1);
        }

        /// <summary>Selects the node to the left of the selected one.</summary>
        public void SelectPreviousNode()
        {
            Step(-1);
        }

        /// <summary>Makes the template the road's at the station, under the name; also puts it into the template list when asked to.</summary>
        public void SaveTemplate(string name, bool export)
        {
            IKeyInRoadTemplateStore store = m_templateEditor as IKeyInRoadTemplateStore;
            if (store == null)
            {
                return;
            }

            store.SaveTemplate(name, m_template.Clone());
            if (export)
            {
                store.ExportTemplate(name, m_template.Clone());
            }
            CurrentTemplateName = name;
            m_bModified = false;
        }

        /// <summary>Puts the template into the template list under the name.</summary>
        public void ExportTemplate(string name)
        {
            IKeyInRoadTemplateStore store = m_templateEditor as IKeyInRoadTemplateStore;
            if (store != null && !string.IsNullOrEmpty(name))
            {
                store.ExportTemplate(name, m_template.Clone());
            }
        }

        /// <summary>Takes the listed template of that name in place of the one edited.</summary>
        public void ImportTemplateXSection(string name)
        {
            IKeyInRoadTemplateStore store = m_templateEditor as IKeyInRoadTemplateStore;
            RoadTemplate imported = store == null ? null : store.GetTemplate(name) as RoadTemplate;
            if (imported == null)
            {
                return;
            }

            KeepUndoStep();
            m_template = imported.Clone();
            CurrentTemplateName = name;
            Select(0, 0);
        }

        List<TemplateNode> Side(int side)
        {
            return side < 0 ? m_template.Left : m_template.Right;
        }

        // Nodes numbered left to right: the left side's outermost first, the centre line, the right side's outermost last.
        void Step(int direction)
        {
            int position = m_selectedSide == 0 ? 0 : m_selectedSide * (m_selectedIndex + 1);
            position += direction;
            if (position < -m_template.Left.Count || position > m_template.Right.Count)
            {
                return;
            }
            Select(Math.Sign(position), Math.Abs(position) - 1);
        }

        void Select(int side, int index)
        {
            m_selectedSide = side;
            m_selectedIndex = side == 0 ? 0 : index;

            if (OnNewSelectedNode != null)
            {
                IGCXSection xsection = GetXSection();
                if (xsection != null)
                {
                    OnNewSelectedNode(xsection.GetOffsetLoc(SelectedOffset()));
                }
            }
        }

        double SelectedOffset()
        {
            double offset = 0.0;
            if (m_selectedSide != 0)
            {
                List<TemplateNode> nodes = Side(m_selectedSide);
                for (int i = 0; i <= m_selectedIndex; i++)
                {
                    offset += m_selectedSide * nodes[i].HOffset;
                }
            }
            return offset;
        }

        void KeepUndoStep()
        {
            m_undoSteps.Push(m_template.Clone());
            m_bModified = true;
        }

        #region ICogoModel, IMapModel

        public ReportType ReportType { get; set; }

        public bool IsCancellableReportGeneration { get { return false; } }

        public bool IsIntialState { get { return m_undoSteps.Count == 0; } }

        /// <summary>A template can always be accepted (saved only when it was changed).</summary>
        public bool IsReadyToSave { get { return true; } }

        public NLSmartString ProgressMsg { get { return NLSmartString.Empty; } }

        public bool AddNewPoint(IGCPoint point, out NLSmartString error)
        {
            error = null;
            return false;
        }

        public bool AddNewLine(IGCPolyline line, out NLSmartString error)
        {
            error = null;
            return false;
        }

        public bool AddNewSegment(IGCSegment segment, out NLSmartString error)
        {
            error = null;
            return false;
        }

        public void CancelReportGeneration()
        {
        }

        public Report GenerateReport()
        {
            return null;
        }

        public NLSmartString GetLastReportErrorMsg()
        {
            return null;
        }

        public bool VerifyReportData(out NLSmartString error)
        {
            error = null;
            return true;
        }

        public void Undo()
        {
            if (m_undoSteps.Count == 0)
            {
                return;
            }

            m_template = m_undoSteps.Pop();
            m_bModified = true;
            Select(0, 0);
        }

        public void Reset()
        {
            m_undoSteps.Clear();
            m_template = m_initialTemplate.Clone();
            m_bModified = false;
            Select(0, 0);
        }

        public IEnumerable<IMapObject> GetPlanMapObjects(IGCUIFactory uiFactory)
        {
            return new IMapObject[0];
        }

        public IEnumerable<IMapObject> GetXSectionMapObjects(IGCUIFactory uiFactory)
        {
            return new IMapObject[0];
        }

        #endregion
    }
}
