/*
 * Paints a point-type icon in a data grid column cell. The constructor loads one bitmap for each
 * of the four point types. PaintCell converts the cell value to a PointTypeFilter and draws the
 * matching bitmap at the cell's top-left corner, with magenta treated as transparent.
 * MinimumColumnWidth gives the grid a width derived from the control-point icon.
 */
using System.Drawing;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.UI;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;

namespace Brimeto.SCS900.FeatureSet
{
    public class PointTypeIconColumnDrawer: IGCDataGridColumnDrawer
    {
        private NLSmartBitmap m_Control;
        private NLSmartBitmap m_Design;
        private NLSmartBitmap m_Stake;
        private NLSmartBitmap m_Measure;
        private readonly int m_MinWidth;

        public PointTypeIconColumnDrawer()
        {
            m_Control = SCS900Bitmaps.ControlPointType;
            m_Design = SCS900Bitmaps.DesignPointType;
            m_Stake = SCS900Bitmaps.StakePointType;
            m_Measure = SCS900Bitmaps.MeasurePointType;
            // Only the control icon's width is used, plus 10 pixels of padding. For example, a
            // 16-pixel-wide icon gives 26. The other icons are assumed to be no wider.
            m_MinWidth = m_Control.Width + 10;
        }

        public int MinimumColumnWidth
        {
            get { return m_MinWidth; }
        }

        #region IGCDataGridColumnDrawer member
        void IGCDataGridColumnDrawer.PaintCell(System.Drawing.Graphics g, Rectangle bounds, object cellData, 
            int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight)
        {
            // The cell value must be a boxed PointTypeFilter or a value of its underlying type. A
            // null value or a boxed value of another type makes this unboxing throw.
            PointTypeFilter ptFilter = (PointTypeFilter)cellData;
            // Any value other than the four listed cases falls through and paints nothing, which
            // leaves the cell showing only what was drawn before.
            switch (ptFilter)
            {
                case PointTypeFilter.ControlPoints:
                    // Icons are drawn at the cell origin without centring or scaling. A cell
                    // smaller than the icon does not shrink the image.
                    m_Control.DrawTransparent(g, bounds.Left, bounds.Top, Color.Magenta, false);
                    break;
                case PointTypeFilter.DesignPoints:
                    m_Design.DrawTransparent(g, bounds.Left, bounds.Top, Color.Magenta, false);
                    break;
                case PointTypeFilter.MeasurePoints:
                    m_Measure.DrawTransparent(g, bounds.Left, bounds.Top, Color.Magenta, false);
                    break;
                case PointTypeFilter.StakePoints:
                    m_Stake.DrawTransparent(g, bounds.Left, bounds.Top, Color.Magenta, false);
                    break;
            }
        }
        #endregion
    }
}
