// Stand-in for the host application: the temporary map point that shows the current position.
using Brimeto.Notelib;

namespace Brimeto.SCS900.Framework.Data
{
    public class CurrentPositionTempPoint
    {
        public CurrentPositionTempPoint(NLLocation location)
        {
            Location = location;
        }

        public NLLocation Location { get; set; }

        /// <summary>Its location, as the tap and hold's popup titles it.</summary>
        public override string ToString()
        {
            return Location.ToString();
        }
    }
}
