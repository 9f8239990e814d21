/*
 * Lists points projected onto a road cross-section with their name, horizontal offset and slope,
 * and tags each row with its source point. OnCreatePanel reads the point list, the cross-section
 * plane and the current shape object from workflow data. It projects each point, skips repeats and
 * points it cannot use, gets a slope from CalculateSlope, and preselects the row whose point is
 * the current shape object. OnAction only returns true.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Task to select a Item from a List and run the workflow the item is tagged with
	/// </summary>
	public class SelectRoadXSectionPointItemFromListTask : SelectPointItemFromListTask
	{
		private const double INVALID_SLOPE = NLConstants.MissingValue;
		/// <summary>
		/// Offset gaps smaller than this leave the slope at INVALID_SLOPE, avoiding division by a
		/// near-zero deltaX.
		/// </summary>
		private const double MIN_OFFSET_DIFFERENCE = 1e-06;

		#region properties
		/// <inheritdoc />
		public override NLSmartString TaskName => SCS900Strings.Item_Point;

        #endregion

		#region methods
		/// <summary>
		/// Create the task
		/// </summary>
		/// <param name="args">The runtime information required</param>
		public SelectRoadXSectionPointItemFromListTask(IWorkflowArgs args) : base(args)
		{
		}

		/// <inheritdoc />
		protected override bool OnAction()
		{
			return true;
		}

		/// <inheritdoc />
		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			m_listBoxControl = UIFactory.CreateListBoxControl();
			m_listBoxControl.ColumnHeaders = new List<INLFormattableSmartString>
			{SCS900Strings.Column_PointName, SCS900Strings.Column_HorizOffset, SCS900Strings.Column_Slope};

			m_listBoxControl.AutoHeight = true;

			IEnumerable<IGCPoint> items = GetData(SCS900Constants.WorkflowDataKeys.WORKFLOW_DATA_KEY_POINT_LIST) as IEnumerable<IGCPoint>;

			// Returning false here leaves the created list box unattached to the panel.
			if (items == null || !items.Any())
			{
				return false;
			}

			List<IGCPoint> itemsList = items.ToList();
			IXSectionPlane xsPlane = GetData(SCS900Constants.WorkflowDataKeys.WORKFLOW_DATA_KEY_ALIGNMENT) as IXSectionPlane;

			if (xsPlane == null)
			{
				return false;
			}
			
			// May be null or not a point, in which case no row is preselected.
			IGCPoint selectedPoint = GetData(SCS900Constants.WorkflowDataKeys.WORKFLOW_DATA_KEY_SHAPE_OBJECT) as IGCPoint;

			// Starting invalid means the first projected point is never treated as a duplicate.
			NLLocation previousLocation = NLLocation.GetInvalidLoc();
			int rowsAdded = 0;
			for (int i = 0; i < itemsList.Count; ++i)
			{
				NLLocation pointLocation;
				if (!xsPlane.MapPointOntoXSection(itemsList[i].Location, out pointLocation))
				{
					// previousLocation is not updated, so the next point is compared with the last
					// one that did project.
					continue;
				}

				// Skip points lying at the same place as the previous one
				if (previousLocation.IsValid() && NLMath.IsZeroDistance(pointLocation.Inverse(previousLocation)))
				{
					// Keeping previousLocation current means a whole run of coincident points
					// collapses to its first point.
					previousLocation = pointLocation;
					continue;
				}
				previousLocation = pointLocation;

				// The slope is measured towards the neighbouring point nearer the centreline
				NLLocation neighbourLocation;
				// A centreline point has no inner neighbour; CalculateSlope then keeps
				// INVALID_SLOPE but still returns true, so the row is shown.
				if (NLMath.IsZeroDistance(pointLocation.x))
				{
					neighbourLocation = NLLocation.GetInvalidLoc();
				}
				else if (pointLocation.x < 0)
				{
					// Left of the centreline the inner neighbour is the next list item, so the
					// last item gets no row.
					if (i + 1 >= itemsList.Count || !xsPlane.MapPointOntoXSection(itemsList[i + 1].Location, out neighbourLocation))
					{
						continue;
					}
				}
				else
				{
					if (i == 0 || !xsPlane.MapPointOntoXSection(itemsList[i - 1].Location, out neighbourLocation))
					{
						continue;
					}
				}

				NLSmartString pointName = Formatters.Instance.GetStringFormatter(StringFormatTypes.String).ToString(NLSmartString.FromFixedText((string)itemsList[i][PointAttributes.Name]));
				double rowX = pointLocation.x;

				double rowY;
				if (!CalculateSlope(pointLocation, neighbourLocation, out rowY))
				{
					continue;
				}

				m_listBoxControl.AddRow(new INLFormattableSmartString[]
				{
					pointName,
					Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Offset).ToString(rowX),
					Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.Slope).ToString(rowY)
				}, itemsList[i]);

				if (selectedPoint != null && selectedPoint == itemsList[i])
				{
					// rowsAdded counts only rows actually added, so it stays a valid list index
					// even when points were skipped.
					m_listBoxControl.SelectedIndex = rowsAdded;
				}
				rowsAdded++;
			}

			m_listBoxControl.ViewableRowCount = 10;
			panel.AddControl(m_listBoxControl);

			return true;
		}

		/// <summary>
		/// Returns false only when the point itself is invalid; a missing neighbour or a tiny
		/// offset gap yields true with INVALID_SLOPE.
		/// </summary>
		private bool CalculateSlope(NLLocation pointXsLocation, NLLocation neighbourLocation, out double rowY)
		{
			rowY = INVALID_SLOPE;

			if (!pointXsLocation.IsValid())
			{
				return false;
			}

			if (!neighbourLocation.IsValid())
			{
				rowY = INVALID_SLOPE;
				return true;
			}

			double deltaX = pointXsLocation.x - neighbourLocation.x;
			if (Math.Abs(deltaX) < MIN_OFFSET_DIFFERENCE)
			{
				return true;
			}

			// The left side is negated so both sides measure slope going outward, e.g. point
			// (-4,1) with neighbour (-2,2) gives -(1-2)/-2 = -0.5, matching point (4,1) with
			// neighbour (2,2) giving (1-2)/2 = -0.5.
			if (pointXsLocation.x < 0)
			{
				rowY = -(pointXsLocation.y - neighbourLocation.y) / deltaX;
			}
			else
			{
				rowY = (pointXsLocation.y - neighbourLocation.y) / deltaX;
			}

			return true;
		}
		#endregion
	}
}
