/*
 * Hides the reference line's alignment shape and check-object drawing on the plan map while a
 * derived cogo workflow runs, then restores both at cleanup. OnInit saves the map's
 * EnableDrawCheckObjects value in a field and turns it off, and OnCleanUp writes the saved value
 * back. OnInit must therefore run before OnCleanUp, or the field's default false is restored. Both
 * steps do nothing when the workflow arguments carry no feature.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Windows.Forms;
using Brimeto.Notelib;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataSetDT;
using Brimeto.SCS900.Data.DataTableModels;
using Brimeto.SCS900.Data.JobData;
using Brimeto.SCS900.Data.ProData;
using Brimeto.SCS900.Data.ProData.Alignments;
using Brimeto.SCS900.Data.ProData.ElevationMap;
using Brimeto.SCS900.Data.ProData.ElevationMap.Areas;
using Brimeto.SCS900.Data.ProData.ElevationMap.Volume;
using Brimeto.SCS900.Data.RTF;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Device.GPS;
using Brimeto.SCS900.Device.Instrument;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.App;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Device;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Images;
using Brimeto.SCS900.Testing;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
	public abstract class BaseCogoWorkflow : FeaturePanelBasedWorkflow
	{
		/// <summary>
		/// Plan map's EnableDrawCheckObjects value captured in OnInit and written back in
		/// OnCleanUp.
		/// </summary>
		private bool drawCheckObjectsEnabled;

		public BaseCogoWorkflow(IWorkflowArgs args)
			: base(args)
		{
		}

		protected override bool OnInit()
		{
			// To suppress WCSPC-checked objects
			IFeature feature = (IFeature)Args.GetData(
				BaseWorkflowArgs.Feature_Data);

			if (feature != null)
			{
				// Sets the reference shape to null for now; OnCleanUp sets it again from
				// GlobalData.ReferencePolyLine.
				if (GlobalData.ReferencePolyLine != null)
				{
					feature.MapManager.GetPlanMap().SetAlignmentShape(
						Constants.REF_PRO_NAME, null);
				}

				// Saved before disabling so cleanup restores the previous setting instead of
				// forcing a value.
				drawCheckObjectsEnabled = ((IGCMap)feature.MapManager.GetPlanMap())
					.EnableDrawCheckObjects;

				((IGCMap)feature.MapManager.GetPlanMap())
					.EnableDrawCheckObjects = false;
			}

			return base.OnInit();
		}

		protected override void OnCleanUp()
		{
			/* To refresh WCSPC-checked objects */

			IFeature feature = (IFeature)Args.GetData(
				BaseWorkflowArgs.Feature_Data);

			if (feature != null)
			{
				IGCMapManager mapManager = feature.MapManager;
				IGCPolyline referencePolyLine = GlobalData.ReferencePolyLine;

				// Utility run polylines are skipped here, so only other reference line types get
				// their shape and tangent points set again.
				if (referencePolyLine != null &&
					!(referencePolyLine is IGCUtilityRunPolyline))
				{
					Dictionary<StationPoint, AlignmentPointType> tanStations =
						new Dictionary<StationPoint, AlignmentPointType>();

					if (referencePolyLine.Type == PolylineType.Alignment)
					{
						IGCAlignment alignment =
							SCS900ShapeObjectDB.Instance
								.GetAlignment(referencePolyLine);

						if (alignment != null)
						{
							// The null check before SetAlignmentTangentPoints covers a null result
							// from this call.
							tanStations = alignment.GetTangentStations();
						}
					}
					else
					{
						// For a non-alignment polyline, each vertex becomes a marker at station 0
						// with type None; for example, a 3-vertex line gives three entries keyed
						// by its vertex locations.
						for (int i = 0; i < referencePolyLine
							.PointCount; i++)
						{
							tanStations.Add(new StationPoint(
								referencePolyLine
									.GetPoint(i).Location, 0d),
								AlignmentPointType.None);
						}
					}

					mapManager.GetPlanMap()
						.SetAlignmentShape(Constants.REF_PRO_NAME,
							referencePolyLine
								.ConvertToPolySeg());

					// When there are no tangent stations the shape set above is still drawn, just
					// without tangent markers.
					if (tanStations != null)
					{
						mapManager.GetPlanMap()
							.SetAlignmentTangentPoints(
								Constants.REF_PRO_NAME, tanStations);
					}
				}

				((IGCMap)feature.MapManager.GetPlanMap())
					.EnableDrawCheckObjects = drawCheckObjectsEnabled;
			}

			base.OnCleanUp();
		}
	}
}
