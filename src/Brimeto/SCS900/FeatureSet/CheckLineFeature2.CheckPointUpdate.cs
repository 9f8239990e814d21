/*
 * Sets up and keeps current the check point for a utility line inspection. GetCheckObject takes
 * the line polyline from the previous feature and builds the alignment. It then creates the
 * LinePtCheckPoint in one of two ways: from the stored design point during re-inspection, or from
 * the station chosen in the inspection-reselect workflow. The menu handlers set m_MeasurementType
 * and write it into the marking workflow args. After that, UpdateCheckPoint moves the check point
 * to DesignStationPoint, and BeforeUpdateTempObjects turns each GPS fix into ahead/back and in/out
 * values relative to the hinge.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.ProData.Procedures;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.FrameWork.UI;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Graphics;
using Brimeto.SCS900.Framework.Exceptions;
using Brimeto.SCS900.Framework.Position;

namespace Brimeto.SCS900.FeatureSet
{
    internal partial class CheckLineFeature2 : CheckPointFeature, IStakeHelperFeatureClient, IFeature, IAlignmentFeature, ICheckFeature, ICheckLineFeature
    {
        /// <summary>
        /// Returns false when the previous feature's check object is not a utility line polyline or
        /// no alignment can be built. When the previous feature is not a check point/line start
        /// feature, the LinePolyline already held is used.
        /// </summary>
        protected override bool GetCheckObject(IFeature pPreviousMode)
        {
			ICheckPointOrLineStartFeature cp = pPreviousMode as ICheckPointOrLineStartFeature;
            if (cp != null)
            {
                LinePolyline = cp.CheckObject as IGCUtilityLinePolyline;
                if (LinePolyline == null)
                    return false;

                if (!TryCreateAlignment())
                    return false;

			    // Looks up the name stored under the line's own collection guid.
			    // GetInspectionCollection compares the report type against this name to decide
			    // whether to use the line's own collection.
			    LinePolyline.AllInspectionCollections.TryGetValue(LinePolyline.InspectionCollectionGuid, out m_sDefaultCollectionName);
            }
            
            m_dCheckIntervalLength = LinePolyline.UnitLength;

            // Re-inspection is turned off when there is no stored design point, so the reselect
            // branch below runs instead.
            if (GlobalData.bIsReinspection)
	            if (GlobalData.designPtOnLine == null)
	                GlobalData.bIsReinspection = false;

			if (GlobalData.bIsReinspection)
			{
				Guid reportTypeID = Guid.Empty;
				Guid idAlignmentUsedForElevPref = Guid.Empty;
				IGCInspectionPoint designPtFromInspCollection =  GlobalData.designPtOnLine as IGCInspectionPoint;
	            IGCUtilityLinePolyline dummyPoly;
	            IGCPoint designPt;
				// When the design point info cannot be read or has an empty report key, the report
				// type falls back to the line's own collection entry. FirstOrDefault gives a
				// default pair if no entry matches.
				if (!SCS900ShapeObjectDB.Instance.InspectionDataManager.GetDesignPointInfo(designPtFromInspCollection, out dummyPoly, out designPt,
					out reportTypeID, out idAlignmentUsedForElevPref, out m_sCheckReportType)
					|| m_sCheckReportType.Key == Guid.Empty)
	                m_sCheckReportType = LinePolyline.AllInspectionCollections.FirstOrDefault(nameCol => nameCol.Key == LinePolyline.InspectionCollectionGuid);

	            // UpdateDesignLocation snaps the stored location onto the alignment and clamps it
	            // to the start or end point. Without a design point, the stored location is used
	            // unchanged.
	            NLLocation designLoc = designPt != null ? UpdateDesignLocation(GlobalData.designPtOnLine.Location, designPt.Location) : null;

	            IGCPoint newPoint = new LocationPoint(designLoc != null ? designLoc : GlobalData.designPtOnLine.Location);
	            m_checkPoint = new LinePtCheckPoint(LinePolyline, newPoint, designPt, reportTypeID, idAlignmentUsedForElevPref);
			}
			else
			{
	            // The reselect workflow supplies the station the user picked. A zero offset gives
	            // the location on the alignment at that station, and its elevation is then
	            // adjusted to the user's elevation preference.
	            IWorkflow wf = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.INSPECTION_RESELECT);
	            StationPoint reselectStaPt = wf.Args.GetData(Args.ReselectedCheckPointArgName) as StationPoint;

	            // Need the station to figure elevation
	            NLLocation locStaBelowTemplate;
	            double dOffset;
	            Alignment2.GetOffsetLoc(reselectStaPt, 0.0, out locStaBelowTemplate, out dOffset);

	            IGCPoint newDesignPt = new LocationPoint(locStaBelowTemplate);
	            newDesignPt.Location = AdjustToUserElevPref(locStaBelowTemplate);

	            m_checkPoint = new LinePtCheckPoint(LinePolyline, newDesignPt, null, Guid.Empty, Guid.Empty);
			}
            
			// Set only on the two success paths. Every early return leaves it unchanged.
			checkObjectReady = true;
            return true;
        }

        protected override string GenerateDesignPointName
        {
            get
            {
                // A new name is taken from the general point format each time the property is
                // read.
                return SCS900ShapeObjectDB.Instance.GetNextAvailablePointName(SCS900ShapeObjectDB.STRING_FORMAT_GENERAL);
            }
        }

        protected bool SetCheckLineFixedInterval(bool bIsFixedInterval)
        {
            WorkflowArgsQuickModifier modifier;
            try
            {
                // Returns false if creating the modifier or setting the value throws. The
                // exception is swallowed, so callers see only the flag.
                modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckSettingArgs));
                modifier.SetBoolValue(CheckSettingArgs.CheckLineIsFixedInterval, bIsFixedInterval);
            }
            catch (Exception)
            {
                return false;
            }

            return true;

        }
        protected virtual bool 
            
            IsPointSnappable
        {
            get { return false; }
        }

        #region Menu Event Handlers
        protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
        {
			// The menu is not shown while the stockpile scan timer exists.
			if (m_StockpileScanTimer != null)
				return;

			List<IGCMenuItem> menuItemList = new List<IGCMenuItem>();
            menuItemList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Txt_TopOfPipe,"GOTOPOINTONLINE",7, new System.EventHandler(OnTopOfPipeClicked))); 				                       
			menuItemList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Txt_InvertLocation,"GOTOPOINTONLINE",7, new System.EventHandler(OnInvertLocationClicked)));                           
            menuItemList.Add(m_UIFactory.CreateMenuItem(SCS900Strings.Txt_TopOfBell,"GOTOPOINTONLINE",7, new System.EventHandler(OnTopOfBellClicked)));                                     

			m_mainForm.DisplayMenu(menuItemList.ToArray(), SCS900Strings.Title_CheckMeasurementLoc, false);

        }

        /// <summary>
        /// The status item is updated only if present. Only the three handled types write a value
        /// into CheckMarkingWorkflowArgs, and any other type writes nothing.
        /// </summary>
        protected void ApplyMeasurementType(CheckMeasurementType mesType)
        {
            if (MeasurementTypeItem != null) { 
                MeasurementTypeItem.MeasurementType = mesType;
            }

			WorkflowArgsQuickModifier modifier;
			modifier = WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(CheckMarkingWorkflowArgs));
			if (mesType == CheckMeasurementType.BasedOnBell)
			{
				modifier.SetValue<NLSmartString>(CheckMarkingWorkflowArgs.MeasurementType, NLSmartString.FromFixedText(jobInspectionMeasureType.BELL.ToString()));
			}
			else if (mesType == CheckMeasurementType.InvertLocation)
			{
				modifier.SetValue<NLSmartString>(CheckMarkingWorkflowArgs.MeasurementType, NLSmartString.FromFixedText(jobInspectionMeasureType.INVLOC.ToString()));
			}
			else if (mesType == CheckMeasurementType.BasedOnPipe)
			{
				modifier.SetValue<NLSmartString>(CheckMarkingWorkflowArgs.MeasurementType, NLSmartString.FromFixedText(jobInspectionMeasureType.PIPE.ToString()));
			}
        }

		protected void OnTopOfPipeClicked(object sender, EventArgs e)
		{
			m_MeasurementType = CheckMeasurementType.BasedOnPipe;
			ApplyMeasurementType(m_MeasurementType);
		}
		protected void OnInvertLocationClicked(object sender, EventArgs e)
		{
			m_MeasurementType = CheckMeasurementType.InvertLocation;
			ApplyMeasurementType(m_MeasurementType);
		}

        protected void OnTopOfBellClicked(object sender, EventArgs e)
        {
            // The bell option is refused for lines without a bell, and m_MeasurementType keeps its
            // previous value.
            if (!LinePolyline.HasBell)
            {
                UIFactory.ShowInfoMessage(SCS900Strings.Info_ObjectHasNoBell);
                return;
            }
            
            m_MeasurementType = CheckMeasurementType.BasedOnBell;
			ApplyMeasurementType(m_MeasurementType);
        }
		#endregion

		#region UpdateCheckPoint

		protected override void UpdateCheckPoint()
        {
			// During re-inspection, the check point built in GetCheckObject is kept and not
			// rebuilt from the design station.
			if (GlobalData.bIsReinspection) return;

			IGCPoint pt = new LocationPoint(DesignStationPoint.Point);
			m_checkPoint = new LinePtCheckPoint(LinePolyline, pt);
        }

        protected override void UpdateCheckPoint(NLLocation newLoc)
        {
            // newLoc is only checked for validity. The check point always moves to
            // DesignStationPoint, and not to newLoc.
            bool fixedInterval = CheckSettingArgs.CheckLineIsFixedInterval.BoolValue;
            

            // In fixed-interval mode the check point stays put as the position changes.
            if (fixedInterval) return;

            if (!newLoc.IsValid()) return;

			// The check point is created on first use, then moved. The target, station label and
			// hinge are updated after it so they use the new design station.
			if (m_checkPoint == null)
            {
				IGCPoint gcp = new LocationPoint(DesignStationPoint.Point);
                m_checkPoint = new LinePtCheckPoint(LinePolyline, gcp);
            }
			m_checkPoint.UpdateDesignPtLocation(DesignStationPoint.Point);
			SetTargetLocation(DesignStationPoint.Point);
			m_designStaCtrl.Text = (NLSmartString)SCS900Strings.ValueLabelWithValueFormat(SCS900Strings.Lbl_DesignStation_Abbr, FormatStation(DesignStationPoint.Station, Alignment2, false));
			UpdateHingeFromStation();
			return;


		}

		/// <summary>
		/// Passes false, so positions right of the line through the hinge along AzimuthValue count
		/// as ahead.
		/// </summary>
		protected virtual double ComputeAheadOrBack(NLLocation newLoc, NLLocation locTangentOnXSection)
		{
			return ComputeAheadOrBack(HingeLocation, AzimuthValue, false, newLoc, locTangentOnXSection);
		}

		/// <summary>
		/// The magnitude is the distance from the GPS location to its projection on the
		/// cross-section line. The sign comes from which side of the line through stationLoc, at
		/// dCrossSectionAngle, the GPS location falls on. The second point of that line is 100
		/// units along it. The result is positive when the side matches bIsLeftSideXSection and
		/// negative otherwise. For example, a fix 2 m to the right with bIsLeftSideXSection false
		/// gives +2, and the same fix on the left gives -2. A fix exactly on the line gives 0, and
		/// an invalid location gives MissingValue.
		/// </summary>
		protected override double ComputeAheadOrBack(NLLocation stationLoc, double dCrossSectionAngle, bool bIsLeftSideXSection, NLLocation gpsLoc, NLLocation gpsLocOnXSection)
		{
			if (!gpsLoc.IsValid() || !gpsLocOnXSection.IsValid())
				return NLConstants.MissingValue;

			double dAhead = gpsLoc.Inverse(gpsLocOnXSection);
			NLMath.SideType st;
			NLLocation xSectionPt = stationLoc.Traverse2D(dCrossSectionAngle, 100.0);
			st = NLMath.SideOfLine(gpsLoc, stationLoc, xSectionPt);

			if (st == NLMath.SideType.Colinear)
				return 0.0;	// New point is exacly on Station line

			if (st == NLMath.SideType.Left && bIsLeftSideXSection)
				return dAhead;
			else if (st == NLMath.SideType.Right && !bIsLeftSideXSection)
				return dAhead;

			return -dAhead;
		}

		protected override void AfterPositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
		{
			base.AfterPositionUpdated(data, lastData, newLoc);
		}

		// Update ahead/back and in/out values for the new position
		protected override void BeforeUpdateTempObjects(NLLocation newLoc)
		{
			// With no valid position or hinge, the method returns early. m_dAheadBack and m_dInOut
			// keep their previous values and the display is not refreshed.
			if (!newLoc.IsValid()) return;
			if (HingeLocation == null) return;
			if (!HingeLocation.IsValid()) return;

			// Needed for Ahead-Back deflection
			NLLocation gpsLocOnXSection;
			// This new point is the GPS location projected onto cross section plane!
			NLMath.LineXLine(HingeLocation, Azimuth, newLoc, NLMath.Mod2PI(Azimuth + Math.PI / 2.0), out gpsLocOnXSection);

			// ----Ahead or Back
			m_dAheadBack = ComputeAheadOrBack(newLoc, gpsLocOnXSection);

			// ----InOut
			m_dInOut = ComputeInOrOut(HingeLocation, m_CheckTargetLocation, gpsLocOnXSection);

			// Both values are pushed to the display together, even when the ahead/back value is
			// MissingValue.
			UpdateAheadAndInOut(m_dAheadBack, m_dInOut);
		}

		#endregion//UpdateCheckPoint

    }//class
}//namespace
