/*
 * Declares the parameters an offset line workflow stores: horizontal and vertical offsets, offset
 * direction, slope inputs, slope format and a record flag, plus an IsTs flag kept in the data
 * store. The parameter objects are static, so every instance registers and shares the same ones,
 * and the panel task reads and writes them directly.
 */
using System.Collections.Generic;

using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    /// <summary>
    /// Workflow arguments to define an offset line
    /// </summary>
    public class OffsetLineWorkflowArgs : BaseWorkflowArgs
    {
        private static string IS_TS = "IsTs";

        /// <summary>
        /// The workflow param that holds the horizontal offset direction
        /// </summary>
        public static IntParam OffsetDirection = new IntParam("OffsetDirection", null, 0);

        /// <summary>
        /// Formatted as an absolute value and validated against a minimum of 0.0; the panel task
        /// stores a negated value here for left offsets.
        /// </summary>
        public static DoubleParam HOffset = new DoubleParam("HOffset", null, 0.0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.IncludeAbsUnitFmt, new MinValidator<double>(0.0)));
        /// <summary>
        /// Unlike HOffset, this is shown with its sign.
        /// </summary>
        public static DoubleParam VOffset = new DoubleParam("VOffset", null, 0.0, Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.IncludeSignedUnitFmt));
        public static DoubleParam VOffsetDist = new DoubleParam("VOffsetDist", null, 0.0);
        public static DoubleParam VOffsetSlope = new DoubleParam("VOffsetSlope", null, 0.0);
        public static IntParam VOffsetFormatType = new IntParam("VOffsetFormatType", null, 0);
        public static BoolParam RecordPoint = new BoolParam("RecordPoint", null, true);

        public bool IsTs
        {
            get
            {
                // The cast relies on the constructor having registered this entry and set it to
                // false.
                return (bool)GetData(IS_TS);
            }
            set
            {
                SetData(IS_TS, value);
            }
        }
        public OffsetLineWorkflowArgs()
        {
            AddParam(HOffset);
            AddParam(OffsetDirection);
            AddParam(VOffset);
            AddParam(VOffsetDist);
            AddParam(VOffsetSlope);
            AddParam(VOffsetFormatType);
            AddParam(RecordPoint);
            this.AddDataType(IS_TS, typeof(bool));
            this.SetData(IS_TS, false);
        }
    }
}
