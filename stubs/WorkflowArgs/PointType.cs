// Stand-in for the host application: a point type offered when a point is saved, shown by its name.
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Data;

namespace Brimeto.SCS900.Framework.WorkflowArgs
{
    public class PointType : NLEnumFormatWrapper<jobPointRecType>
    {
        public PointType(jobPointRecType value)
            : base(value)
        {
        }

        protected override NLSmartString GetName(jobPointRecType value)
        {
            return NLSmartString.FromFixedText(value.ToString());
        }
    }
}
