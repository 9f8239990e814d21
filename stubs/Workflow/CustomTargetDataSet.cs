// Stand-in for the host application: the custom targets (name and prism constant) kept as a data set.
using System.Collections;
using System.Collections.Generic;
using System.Data;

namespace Brimeto.SCS900.Framework.Workflow
{
    /// <summary>The user's custom targets; stored as XML in a param by the code.</summary>
    public class CustomTargetDataSet : DataSet
    {
        public CustomTargetDataSet()
        {
            DataSetName = "CustomTargetDataSet";
            CustomTargetTable = new CustomTargetTableDataTable();
            Tables.Add(CustomTargetTable);
        }

        public CustomTargetTableDataTable CustomTargetTable { get; }

        public class CustomTargetTableDataTable : DataTable, IEnumerable<CustomTargetTableRow>
        {
            public CustomTargetTableDataTable()
            {
                TableName = "CustomTargetTable";
                Columns.Add("Name", typeof(string));
                Columns.Add("PrismConstant", typeof(double));
            }

            public CustomTargetTableRow AddCustomTargetTableRow(string name, double prismConstant)
            {
                var row = (CustomTargetTableRow)NewRow();
                row.Name = name;
                row.PrismConstant = prismConstant;
                Rows.Add(row);
                return row;
            }

            public void RemoveCustomTargetTableRow(CustomTargetTableRow row)
            {
                Rows.Remove(row);
            }

            public IEnumerator<CustomTargetTableRow> GetEnumerator()
            {
                foreach (DataRow row in Rows)
                {
                    yield return (CustomTargetTableRow)row;
                }
            }

            IEnumerator IEnumerable.GetEnumerator()
            {
                return GetEnumerator();
            }

            protected override System.Type GetRowType()
            {
                return typeof(CustomTargetTableRow);
            }

            protected override DataRow NewRowFromBuilder(DataRowBuilder builder)
            {
                return new CustomTargetTableRow(builder);
            }
        }

        public class CustomTargetTableRow : DataRow
        {
            internal CustomTargetTableRow(DataRowBuilder builder)
                : base(builder)
            {
            }

            public string Name
            {
                get { return (string)this["Name"]; }
                set { this["Name"] = value; }
            }

            public double PrismConstant
            {
                get { return (double)this["PrismConstant"]; }
                set { this["PrismConstant"] = value; }
            }
        }
    }
}
