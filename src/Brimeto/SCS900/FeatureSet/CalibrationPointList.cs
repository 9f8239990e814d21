/*
 * A typed DataSet of calibration points, written out by hand: one table of ten columns, and a row
 * class that reads and writes each column as a typed property. The table overrides GetRowType and
 * NewRowFromBuilder so that the rows it creates are CalibrationPointListRow, and that is why
 * AddCalibrationPointListRow and the enumerator can cast them. Callers reach the table through
 * _CalibrationPointList, which the constructor sets and adds to Tables. They add points with
 * AddCalibrationPointListRow and read them back with foreach.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// The site calibration's points, kept as XML in CalibrationArgs.CalibrationPoints so that an
    /// unfinished calibration can be resumed.
    /// </summary>
    public class CalibrationPointList : DataSet
    {
        public CalibrationPointList()
        {
            // When the set is written as XML, DataSetName becomes the root element's name.
            DataSetName = "CalibrationPointList";
            _CalibrationPointList = new CalibrationPointListDataTable();
            // The table is serialized with the set only once it is in Tables.
            Tables.Add(_CalibrationPointList);
        }

        public CalibrationPointListDataTable _CalibrationPointList { get; private set; }

        public class CalibrationPointListDataTable : DataTable, IEnumerable<CalibrationPointListRow>
        {
            public CalibrationPointListDataTable()
                : base("CalibrationPointList")
            {
                // The order of these columns must match the positional array in
                // AddCalibrationPointListRow. Swapping two of them would put the values into the
                // wrong columns.
                Columns.Add("Point_Name", typeof(string));
                Columns.Add("Northing", typeof(double));
                Columns.Add("Easting", typeof(double));
                Columns.Add("Elevation", typeof(double));
                Columns.Add("Latitude", typeof(double));
                Columns.Add("Longitude", typeof(double));
                Columns.Add("Height", typeof(double));
                Columns.Add("UseHoriz", typeof(bool));
                Columns.Add("UseVert", typeof(bool));
                Columns.Add("AntennaHeight", typeof(double));
            }

            public int Count
            {
                get { return Rows.Count; }
            }

            public CalibrationPointListRow AddCalibrationPointListRow(string Point_Name, double Northing, double Easting, double Elevation,
                double Latitude, double Longitude, double Height, bool UseHoriz, bool UseVert, double AntennaHeight)
            {
                // NewRow gives a detached row of the typed class, because of NewRowFromBuilder
                // below.
                CalibrationPointListRow row = (CalibrationPointListRow)NewRow();
                // ItemArray fills the columns by position. For example, Northing is index 1 and
                // AntennaHeight is index 9.
                row.ItemArray = new object[] { Point_Name, Northing, Easting, Elevation, Latitude, Longitude, Height, UseHoriz, UseVert, AntennaHeight };
                // The row is only part of the table, and counted by Count, after Rows.Add.
                Rows.Add(row);
                return row;
            }

            protected override Type GetRowType()
            {
                return typeof(CalibrationPointListRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CalibrationPointListRow(builder);
            }

            public IEnumerator<CalibrationPointListRow> GetEnumerator()
            {
                foreach (DataRow row in Rows)
                {
                    // The cast holds because every row comes from NewRowFromBuilder.
                    yield return (CalibrationPointListRow)row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }
        }

        public class CalibrationPointListRow : DataRow
        {
            internal CalibrationPointListRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            /// <summary>
            /// Each getter unboxes the stored object. A column left as DBNull makes the cast throw
            /// InvalidCastException.
            /// </summary>
            public string Point_Name { get { return (string)this["Point_Name"]; } set { this["Point_Name"] = value; } }
            public double Northing { get { return (double)this["Northing"]; } set { this["Northing"] = value; } }
            public double Easting { get { return (double)this["Easting"]; } set { this["Easting"] = value; } }
            public double Elevation { get { return (double)this["Elevation"]; } set { this["Elevation"] = value; } }
            public double Latitude { get { return (double)this["Latitude"]; } set { this["Latitude"] = value; } }
            public double Longitude { get { return (double)this["Longitude"]; } set { this["Longitude"] = value; } }
            public double Height { get { return (double)this["Height"]; } set { this["Height"] = value; } }
            public bool UseHoriz { get { return (bool)this["UseHoriz"]; } set { this["UseHoriz"] = value; } }
            public bool UseVert { get { return (bool)this["UseVert"]; } set { this["UseVert"] = value; } }
            public double AntennaHeight { get { return (double)this["AntennaHeight"]; } set { this["AntennaHeight"] = value; } }
        }
    }
}
