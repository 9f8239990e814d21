using System.Drawing;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.FeatureSet
{
    internal partial class CheckLineFeature2
    {
        /// <summary>A new station was asked for: the user picks the station to check.</summary>
        private void RefreshStakeoutStation()
        {
            PreProcessInspectionPoint();
        }

        /// <summary>Checking needs a connected receiver or instrument (the check says why not).</summary>
        private bool EnsureGPSConnectionForCheckFeature()
        {
            return EnsureDeviceConnected();
        }

        /// <summary>The guide line from the current position to the point to check.</summary>
        private void UpdateTempLine(NLLocation curLoc, NLLocation stakeLoc, Color color, bool drawArrow)
        {
            if (curLoc == null || stakeLoc == null)
            {
                return;
            }

            if (IsInXSView)
            {
                curLoc = ConvertPlanCoordsToCurrentXS(curLoc);
                stakeLoc = ConvertPlanCoordsToCurrentXS(stakeLoc);
            }
            var line = new MapPolyline();
            line.AddPoint(curLoc);
            line.AddPoint(stakeLoc);
            line.Color = color;
            line.SelectFlag = true;
            line.DrawArrowsFlag = drawArrow;
            _currentMapFrame.Map.GetTemporaryDB().AddTempObject(line);
        }
    }
}
