using System;
using System.Collections.Generic;
using System.Linq;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Data.DataManagement.Workflows;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Model;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Base;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{
    partial class CheckLineFeature2:CheckPointFeature,IAlignmentFeature,ICheckFeature,ICheckLineFeature
    {      
        #region Protected overriden methods

        /// <summary>
        /// Copies the measured and design station/offset from the check model onto the point;
        /// dataModel is expected to be a CheckPointOrLineDataModel.
        /// </summary>
        protected override void SaveAdditionalCheckPointAttributes(IGCPoint point, ICheckModel dataModel)
        {
            //Update the attributes with polyline and station information
           IShapeAttributeMap oAttrMap= SCS900ShapeObjectDB.Instance.CreateAttributeMap(point);

            //Get measured station offset
            oAttrMap[PointAttributes.MeasuredStationOffset] = (dataModel as CheckPointOrLineDataModel).GetCheckedPtAttribute(PointAttributes.MeasuredStationOffset);

            //Get design station offset.
            oAttrMap[PointAttributes.DesignStationOffset] = (dataModel as CheckPointOrLineDataModel).GetCheckedPtAttribute(PointAttributes.DesignStationOffset);

            // The shape attributes are handled before the reference line info is added, so the
            // station/offset of the working line is written last into the same map.
            HandleShapeAttributes(oAttrMap, point);

            //Get the pipe on which station/offset to be computed
            IGCPolyline poObject = GlobalData.ReferencePolyLine;
            
            //Get the station/offset to that pipe from the checkpoint coordinate and update the same in the map object.                                       
            AddPointToDBWorkflow.SaveWorkingReferencePolylineInfo(oAttrMap, poObject);

            //Add the above attributes to the object so that it is saved in database.
            SCS900ShapeObjectDB.Instance.SetAttributeValues(point, oAttrMap);
        }

        protected override IGCPoint GetStoredInspectionPoint()
        {
            return currentPoint;
        }

        protected override double CalculateSlope(NLLocation shotLocation)
        {
            double retValue;
            NLLocation nlDownUp = default(NLLocation);
            NLLocation nlUpDown;
            double dblCheckpointStation = 0.0;
            double dblShotAtStation;
            StationPoint stationPoint;
            double dblOffset;

            double verticalGap = 0.0;       //Vertical gap between manual shot and auto shot
            double horzGap = 0.0;           //Horizontal gap between manul shot and auto shot 
            IGCPoint inspectionPoint;
            IGCUtilityLinePolyline poPipe;
            
             //Get the closest shot before the manual shot has been taken
             inspectionPoint = SCS900ShapeObjectDB.Instance.InspectionDataManager.GetOriginClosestMeasuredPointOnActivePipe();

            // -9.99E27 is the "no value" result: it is returned when there is no measured point,
            // no utility line pipe, or zero horizontal gap between the two stations.
            retValue = NLConstants.MissingValue;

            nlDownUp = default(NLLocation);
            nlUpDown = shotLocation;   //manual shot

         //Get station of the autoshot point and the manual shot
            if (inspectionPoint != null)
            {
                nlDownUp = inspectionPoint.Location;
            }

            // Without a measured point on the active pipe there is nothing to compare the shot
            // against.
            if (inspectionPoint == null)
            {
                return retValue;
            }
            

            // Only checkpoints whose original object is a utility line polyline get a slope.
            poPipe = (m_checkPoint.OriginalObject as IGCUtilityLinePolyline);

            if (poPipe == null)
            {
                return retValue;
            }
          dblCheckpointStation = poPipe.Station(nlDownUp);

            // Station returns -9.99E27 when the point cannot be placed on the pipe, so the station
            // is taken from the original alignment instead; if that also gives no station point,
            // the sentinel stays and feeds into the gap.
            if (dblCheckpointStation == NLConstants.MissingValue)
            {
                Alignment2.GetGetStationOffsetToOriginal(nlDownUp, 
                    out stationPoint, out dblOffset,
                    true);

                if (stationPoint != null)
                {
                    dblCheckpointStation = stationPoint.Station;
                }
            }
            
            dblShotAtStation = poPipe.Station(shotLocation);

            // When the manual shot has no station on the pipe, the station of the current location
            // is used in its place.
            if (dblShotAtStation == NLConstants.MissingValue)
            {
                dblShotAtStation = m_currentLocationStation.Station;
            }

            // The two points are ordered by station so that the rise is always measured from the
            // lower station to the higher one. For example, a measured point at station 100 with z
            // 10 and a shot at 90 with z 9.5 give (10 - 9.5) / 10 = 0.05.
            if (dblShotAtStation < dblCheckpointStation)
            {
                horzGap = Math.Abs(dblCheckpointStation - dblShotAtStation);
               
                    // swap the auto shot v/s manual shot
                    nlDownUp = shotLocation;
                    nlUpDown = inspectionPoint.Location;
                
            }
            else
            {
                horzGap = Math.Abs(dblShotAtStation - dblCheckpointStation);
                nlUpDown = shotLocation;
                nlDownUp = inspectionPoint.Location;
            }

            verticalGap = nlUpDown.z - nlDownUp.z;

            //calculate the slope.
            if (horzGap != 0.00)
            {
                retValue = (verticalGap / horzGap);
            }
            
            //return back the slope.
            return retValue;
        }

        #endregion

        public override bool ShouldHandleRadioDetection
        {
            get
            {
                // This feature never takes part in radio detection.
                return false;//Dont handle radio in any point scenario
            }
        }

        private bool IsDefaultCollection(KeyValuePair<Guid, NLSmartString> entry)
        {
            return entry.Value == m_sDefaultCollectionName;
        }

        private bool MatchesDefaultCollection(KeyValuePair<Guid, NLSmartString> entry)
        {
            return entry.Value == m_sDefaultCollectionName;
        }
    }
}
