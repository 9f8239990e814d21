using Brimeto.Notelib;
using Brimeto.SCS900.DataModel.Scanning;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// This class defines the data and algorithm used when performing the Stockpile scan operation. 
    /// It provides the interfaces required for device adapter and filler to build and fill map grid table during stockpile scan procedure.
    /// </summary>
    public class StockpileScanDataManager : IMapExtent
    {
        #region Member Variables

        private const double InvalidInterval = NLConstants.MissingValue;

        // singleton implementation.
        private static StockpileScanDataManager _instance = null;

        protected LocationRect m_boundaryPoints = new LocationRect();
        protected GrowableMapGridTable m_mapGridTable = new GrowableMapGridTable();
        protected NLLocation m_TsLocation = NLLocation.GetInvalidLoc();
        protected double m_dHDInterval;
        protected double m_dVDInterval;
        #endregion

        #region Construction, Desctruction, Initialization

        /// <summary>
        /// Constructor.
        /// </summary>
        public StockpileScanDataManager()
        {
            Invalidate();
        }
        #endregion

        #region Public Methods

        /// <summary>
        /// Get a datamanager instance.
        /// </summary>
        /// <returns>The instance of this class.</returns>
        public static StockpileScanDataManager GetInstance()
        {
            if (_instance != null)
            {
                return _instance;
            }
            else
            {
                _instance = new StockpileScanDataManager();
                return _instance;
            }
        }

        /// <summary>
        /// Gets the extents of this instance.
        /// </summary>
        /// <returns>The extents of this instance.</returns>
        public NLExtents GetExtents()
        {
            NLExtents nlExtents = m_mapGridTable.GetExtents();
            if (nlExtents != null)
            {
                return nlExtents;
            }
            else
            {
                return new NLExtents();
            }
        }

        /// <summary>
        /// Invalidate the instance.
        /// </summary>
        public void Invalidate()
        {
            m_boundaryPoints.Invalidate();
            m_dHDInterval = InvalidInterval;
            m_dVDInterval = InvalidInterval;
        }

        /// <summary>
        /// Set boundary points.
        /// </summary>
        /// <param name="leftPoint">Left point of this rect.</param>
        /// <param name="rightPoint">Right point of this rect.</param>
        /// <param name="topPoint">Top point of this rect.</param>
        /// <param name="bottomPoint">Bottom point of this rect.</param>
        public void SetBoundaryPoints(PointLocation leftPoint, PointLocation rightPoint, PointLocation topPoint, PointLocation bottomPoint)
        {
            m_boundaryPoints.SetRect(leftPoint, rightPoint, topPoint, bottomPoint);
        }
        /// <summary>
        /// Set horizontal and vertical distance interval.
        /// </summary>
        /// <param name="dHDInterval">Horizontal distance interval.</param>
        /// <param name="dVDInterval">Vertical distance interval.</param>
        public void SetDistanceIntervals(double dHDInterval, double dVDInterval)
        {
            m_dHDInterval = dHDInterval;
            m_dVDInterval = dVDInterval;
        }
        /// <summary>
        /// Set instrument location.
        /// </summary>
        /// <param name="loc">The location of StakeOut instrument.</param>
        public void SetTsInstrumentLoc(NLLocation loc)
        {
            m_TsLocation = loc;
        }

        /// <summary>
        /// Get instrument location.
        /// </summary>
        /// <returns>Get current instrument location property.</returns>
        public NLLocation GetTsInstrumentLoc()
        {
            return m_TsLocation;
        }

        /// <summary>
        /// Do the verification.
        /// </summary>
        /// <returns>True if verification is success. Or false.</returns>
        public bool VerifySetup()
        {
            return m_mapGridTable.VerifySetup(m_boundaryPoints, m_TsLocation);
        }
        /// <summary>
        /// Build table.
        /// </summary>
        /// <returns>True if build success. Or false.</returns>
        public bool BuildMapGridTable()
        {
            return m_mapGridTable.BuildTable(m_boundaryPoints, m_TsLocation, m_dHDInterval, m_dVDInterval);
        }

        /// <summary>
        /// Get horizontal distance interval.
        /// </summary>
        /// <returns>Horizontal distance interval.</returns>
        public double GetHDInverval()
        {
            return m_dHDInterval;
        }
        /// <summary>
        /// Get vertical distance interval.
        /// </summary>
        /// <returns>Vertical distance interval.</returns>
        public double GetVDInverval()
        {
            return m_dVDInterval;
        }
        /// <summary>
        /// Get boundary points.
        /// </summary>
        /// <returns>The boundary points of StakeOut.</returns>
        public LocationRect GetBoundaryPoints()
        {
            return m_boundaryPoints;
        }
        /// <summary>
        /// Get map grid table.
        /// </summary>
        /// <returns>MapGridTable object.</returns>
        public MapGridTable GetMapGridTable()
        {
            return m_mapGridTable;
        }

        /// <summary>
        /// Gets the scan rect.
        /// </summary>
        /// <returns>The scan rect.</returns>
        public LocationRect GetScanRect()
        {
            return m_mapGridTable.GetScanRect();
        }

        /// <summary>
        /// Gets the Vertical profile plane.
        /// </summary>
        /// <returns>The Vertical profile plane.</returns>
        public VProfilePlane GetVProfilePlane()
        {
            return (VProfilePlane)m_mapGridTable.GetProfilePlane();
        }

        /// <summary>
        /// Gets the MapGridTableBuilder object.
        /// </summary>
        /// <returns>The MapGridTableBuilder object.</returns>
        public MapGridTableBuilder GetMapGridTableBuilder()
        {
            return m_mapGridTable.GetMapGridTableBuilder();
        }

        /// <summary>
        /// Gets the extents of the map grid table builder.
        /// </summary>
        /// <returns>The extent of map grid table builder.</returns>
        public NLExtents GetRectExtents()
        {
            return GetMapGridTableBuilder().GetExtents();
        }

        /// <summary>
        /// Gets the x scale size.
        /// </summary>
        /// <returns>The x scale size.</returns>
        public int GetRectXSize()
        {
            return GetMapGridTableBuilder().GetXSize();
        }

        /// <summary>
        /// Gets the y scale size
        /// </summary>
        /// <returns>The y scale size.</returns>
        public int GetRectYSize()
        {
            return GetMapGridTableBuilder().GetYSize();
        }
        #endregion
    }
}
