/*
 * Works out where an offset line continues from the last segment of a polyline, at a horizontal
 * and vertical offset from it. Each call returns two locations: a previous offset point at the
 * segment start, and a new offset point at the segment end. The helper stores the last committed
 * offsets and compares them with the values entered in OffsetLineWorkflowArgs. When the two
 * differ, the previous point keeps the stored offsets and the new point uses the entered ones. The
 * entered values become the stored offsets only when AdvanceOffsets is called.
 */
using System;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Base.GUI;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.Framework.Base;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Data.WorkflowArgs;
using Brimeto.SCS900.Framework.Hardware;
using Brimeto.SCS900.Framework.Prompting;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Resources.Strings;

namespace Brimeto.SCS900.FeatureSet
{
	public class OffsetLineHelper
	{
        #region Public Members

        /// <summary>
        /// Marks the stored offsets as not yet set; it is only tested against LastHOffset.
        /// </summary>
        private const double UnsetOffset = NLConstants.MissingValue;

        /// <summary>
        /// These are the committed offsets, which the calculation reads in place of the entered
        /// ones.
        /// </summary>
        public double LastHOffset { get; set; } = UnsetOffset;
        public double LastVOffset { get; set; } = UnsetOffset;

        /// <summary>
        /// Commits the entered offsets, so that later calls treat them as the previous ones.
        /// </summary>
        public void AdvanceOffsets()
        {
            LastHOffset = OffsetLineWorkflowArgs.HOffset.DoubleValue;
            LastVOffset = OffsetLineWorkflowArgs.VOffset.DoubleValue;
        }

        public void OffsetLineLocation(IGCPolyline originalLine, out NLLocation previousOffset, out NLLocation newOffset, bool isMeasuring)
        {
            // On the first call both stored offsets take the entered values, so the two outputs
            // start out consistent.
            if (LastHOffset == UnsetOffset)
            {
                LastVOffset = OffsetLineWorkflowArgs.VOffset.DoubleValue;
                LastHOffset = OffsetLineWorkflowArgs.HOffset.DoubleValue;
            }

            // Unchanged offsets need only one pass, which sets both outputs.
            if (LastHOffset == OffsetLineWorkflowArgs.HOffset.DoubleValue
                && LastVOffset == OffsetLineWorkflowArgs.VOffset.DoubleValue)
            {
                InternalOffsetLineLocation(originalLine, out previousOffset, out newOffset, isMeasuring);
                return;
            }

            // either offset changed: the previous offset uses the last values, the new offset the entered ones
            InternalOffsetLineLocation(originalLine, out previousOffset, out newOffset, isMeasuring);

            double saveHOffset = this.LastHOffset;
            double saveVOffset = this.LastVOffset;

            this.LastHOffset = OffsetLineWorkflowArgs.HOffset.DoubleValue;
            this.LastVOffset = OffsetLineWorkflowArgs.VOffset.DoubleValue;

            NLLocation holdPrevOffset = null;
            // This second pass runs with the entered offsets, and only its newOffset is kept.
            InternalOffsetLineLocation(originalLine, out holdPrevOffset, out newOffset, isMeasuring);

            //now reset values
            this.LastHOffset = saveHOffset;
            // Restoring the stored offsets leaves AdvanceOffsets as the only place that commits
            // them.
            this.LastVOffset = saveVOffset;
        }

		private void InternalOffsetLineLocation(IGCPolyline originalLine, out NLLocation previousOffset, out NLLocation newOffset, bool isMeasuring)
		{
            // Both outputs stay invalid unless the polyline has a segment that passes the check
            // below.
            NLLocation previousStart = NLLocation.GetInvalidLoc();

            NLLocation newStart = NLLocation.GetInvalidLoc();

            previousOffset = previousStart;
            newOffset = newStart;

            IGCPolyline orig = originalLine;

            if (orig != null && orig.SegmentCount > 0)
            {
                // Only the last segment is used: Point1 gives the previous point and Point2 the
                // new one.
                IGCSegment oldSegment = orig.GetSegment(orig.SegmentCount - 1);
                NLLocation ptOld, ptNew;

                ptOld = ((INLPointLocation)(oldSegment.Point1)).Location;
                ptNew = ((INLPointLocation)(oldSegment.Point2)).Location;

                // Unless measuring, a segment no longer than 0.02 by Inverse leaves both outputs
                // invalid.
                if (isMeasuring || ptOld.Inverse(ptNew) > 0.02)
                {
                    // need to incorporate horiz offset into our start location...
                    double direction;

                    ptOld.Inverse(ptNew, out direction);

                    double offsetAddend;

                    // The sign of the horizontal offset picks which perpendicular to use, a
                    // quarter turn either way. The traverse then uses its absolute value, so an
                    // offset of -1.5 moves 1.5 at direction plus pi/2.
                    if (this.LastHOffset < 0.0)
                    {
                        offsetAddend = 1.5707963267948966;
                    }
                    else
                    {
                        offsetAddend = -1.5707963267948966;
                    }

                    direction += offsetAddend;

                    // With more than two points, the alignment places the previous point at the
                    // signed offset from the segment start station, and the vertical offset is
                    // added to z.
                    if (orig.PointCount > 2)
                    {
                        // use algorithm for multiple segments...
                        SCS900PolyAlignment currentPoly = new SCS900PolyAlignment(orig);
                        previousStart = currentPoly.GetOffsetLocToOriginal(oldSegment.StartStation, this.LastHOffset);
                        previousStart = new NLLocation(previousStart.x, previousStart.y, previousStart.z + this.LastVOffset);
                    }
                    else
                    {
                        previousStart = ptOld.Traverse3D(direction, Math.Abs(this.LastHOffset), this.LastVOffset);
                    }

                    // The new point always comes from a traverse from the segment end, even on the
                    // alignment path.
                    newStart = ptNew.Traverse3D(direction, Math.Abs(this.LastHOffset), this.LastVOffset);

                    previousOffset = previousStart;
                    newOffset = newStart;
                }
            }
        }
        #endregion Public Members
    }
}
