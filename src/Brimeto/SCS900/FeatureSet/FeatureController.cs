/*
 * Keeps the application's active features on a stack and also turns incoming position updates into
 * geodetic positions for the event service. CreateFeature builds a feature from its FEATURE_TYPE
 * and wires its ChangeFeature and StackFeature events back to this controller, so features drive
 * their own transitions. ChangeFeature replaces the top feature, StackFeature pushes one above the
 * current one, and PopFeature returns to the one below; each tries to activate the target and
 * restores an earlier stack arrangement when activation fails. Init must run before any other
 * call, because it sets the shared Application, the map manager and the logger, and it subscribes
 * to instrument and GPS position events.
 */
using System;
using System.Collections.Generic;

using System.Linq;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Messaging;
using Brimeto.SCS900.Framework.Application;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.FeatureSet.Workflows;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.Notelib;
using Brimeto.SCS900.Driver.GPS;

namespace Brimeto.SCS900.FeatureSet
{
    public class FeatureController : IFeatureController
    {
        #region Fields

        //The first one is on the top of stack    
        protected Stack<IFeature> Features = new Stack<IFeature>();

        /// <summary>
        /// Used by Init only to reach the application's service container for the event services
        /// client.
        /// </summary>
        protected IGCUIFactory m_UIFactory;
        protected IGCMainForm m_mainForm;
        protected IGCMapManager m_mapManager;

        /// <summary>
        /// Feature type opened by ActivateInitialFeature.
        /// </summary>
        protected FEATURE_TYPE m_initialFeature;
        /// <summary>
        /// Feature type created when a pop is requested through ChangeFeature while the stack holds
        /// one feature or none.
        /// </summary>
        protected FEATURE_TYPE m_defaultFeature;

        /// <summary>
        /// Static, so every controller and every feature created here shares it; each Init call
        /// overwrites it.
        /// </summary>
        public static IApplication Application;

        #endregion

        #region Properties

        /// <summary>
        /// Number of features on the stack, the active one included; PopFeature needs at least two.
        /// </summary>
        public int FeatureCount { get { return Features.Count; } }

        #endregion

        #region Services

        /// <summary>
        /// Resolved in Init; while it is null, position updates are ignored entirely.
        /// </summary>
        protected IEventServicesClient ServicesEventClient;
        protected IApplicationLogger Logger;

        #endregion

        /// <summary>
        /// Stores the collaborators and subscribes to position events from both instruments and GPS
        /// receivers; each further call adds another subscription, so each update would then be
        /// processed once per call.
        /// </summary>
        public void Init(IApplication application, IGCUIFactory UIFactory, IGCMainForm mainForm, IGCMapManager mapManager, FEATURE_TYPE initialFeature, FEATURE_TYPE defaultFeature, IComponentController componentController)
        {
            FeatureController.Application = application;
            m_UIFactory = UIFactory;
            m_mainForm = mainForm;
            m_mapManager = mapManager;
            m_initialFeature = initialFeature;
            m_defaultFeature = defaultFeature;
            VersionInfoTask.ComponentController = componentController;
            // Resolved through the UI factory's application, while the logger below comes from the
            // static Application set just above.
            ServicesEventClient = m_UIFactory.Application.ServiceContainer.Resolve<IEventServicesClient>();
            Logger = Application.GetApplicationLogger(this.GetType().FullName);
            InstrumentsInterface.TheInstruments.NewPositionData += new InstrumentsInterface.NewPositionDataDelegate(TheInstruments_NewPositionData);
            GPSInterface.TheReceivers.NewPositionData += new GPSInterface.NewPositionDataDelegate(TheReceivers_NewPositionData);
        }

        /// <summary>
        /// GPS receiver updates take the same path as instrument updates.
        /// </summary>
        void TheReceivers_NewPositionData(object sender, PositionUpdateEventArg arg)
        {
            ProcessNewPositionData(arg);
        }

        void TheInstruments_NewPositionData(object sender, PositionUpdateEventArg arg)
        {
            ProcessNewPositionData(arg);
        }

        /// <summary>
        /// Publishes the new location as latitude, longitude and height only when the location and
        /// its height are valid, the projection is calibrated and the plane-to-geodetic conversion
        /// succeeds; otherwise it clears CurrentPosition and logs the first check that failed.
        /// </summary>
        private void ProcessNewPositionData(PositionUpdateEventArg arg)
        {
            if (ServicesEventClient != null)
            {
                NLLocation NewLoc = arg.NewLoc;
                double lat, lon, hgh;
                // The conditions short-circuit in order, so the conversion runs only on a valid,
                // calibrated location; note that y is passed before x.
                if (NewLoc.IsValid() && NewLoc.IsVerticalValid() &&
                    (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated()) &&
                    SCS900ShapeObjectDB.Instance.GetProjectionEngine().PlaneToGeodeticCoordinate(NewLoc.y, NewLoc.x, NewLoc.z, out lat, out lon, out hgh)
                    )
                {
                    // Latitude and longitude go through NLMath.RAD2DEG before publishing, while
                    // height is passed on unchanged.
                    lat = NLMath.RAD2DEG(lat);
                    lon = NLMath.RAD2DEG(lon);

                    ServicesEventClient.CurrentPosition = EventServicePosition.CreatePostion(DateTime.Now, lat, lon, hgh);

                    // The position is read back from the client after it is set, and the
                    // diagnostic below is logged only when that read returns no value.
                    EventServicePosition? currentPosition = ServicesEventClient.CurrentPosition;

                    if (currentPosition.HasValue == false)
                    {
                        Logger.Log(LoggingLevels.Diagnostic, string.Format(Brimeto.SCS900.FeatureSet.Resources.Strings.Current_Position, lat, lon, hgh));
                    }
                }
                else
                {
                    // Clearing the position means consumers never see a stale fix after an invalid
                    // update.
                    ServicesEventClient.CurrentPosition = null;                                        
                    if (NewLoc.IsValid() == false)
                    {
                        Logger.Log(LoggingLevels.Diagnostic, Brimeto.SCS900.FeatureSet.Resources.Strings.GPS_Position_Invalid);
                    }
                    else
                    {
                        if (NewLoc.IsVerticalValid() == false)
                        {
                            Logger.Log(LoggingLevels.Diagnostic, Brimeto.SCS900.FeatureSet.Resources.Strings.Height_Invalid);
                        }
                        else
                        {
                            // The projection engine is queried again here rather than reusing the
                            // result from the combined condition.
                            if (SCS900ShapeObjectDB.Instance.GetProjectionEngine().IsCalibrated() == false)
                            {
                                Logger.Log(LoggingLevels.Diagnostic, Brimeto.SCS900.FeatureSet.Resources.Strings.Map_Not_Calibrated);
                            }
                            else
                            {
                                // Reached when every check passed but PlaneToGeodeticCoordinate
                                // returned false, so the grid input is logged for diagnosis.
                                Logger.Log(LoggingLevels.Diagnostic, string.Format(Brimeto.SCS900.FeatureSet.Resources.Strings.Grid_Coordinates, NewLoc.x, NewLoc.y, NewLoc.z));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Expected to be called after Init; with an empty stack, ChangeFeature simply pushes the
        /// initial feature.
        /// </summary>
        public void ActivateInitialFeature()
        {
            ChangeFeature(this, new FeatureChangeArgs(m_initialFeature));
        }
        /// <summary>
        /// Stack.Peek throws InvalidOperationException on an empty stack; every created feature
        /// receives this method as its TopFeature delegate.
        /// </summary>
        public IFeature GetTopFeature()
        {
            return Features.Peek();

        }

        // Change to a new mode, also change some related view, also handle the mode stacking
        public IFeature ChangeFeature(Object sender, IChangeFeatureArgs args)
        {
            IFeature backupFeature = null;
            IFeature newFeature = null;
            bool activate;

            // A null args or FEATURE_POP is treated as a pop request, which is delegated to
            // PopFeature when there is something to pop and otherwise falls back to the default
            // feature.
            if (args != null && args.FeatureID != FEATURE_TYPE.FEATURE_POP)
            {
                newFeature = this.CreateFeature(args.FeatureID);
            }
            else
            {
                if (Features.Count > 1)
                {
                    return PopFeature(sender, args);
                }
                newFeature = CreateFeature(m_defaultFeature);
            }

            // An unknown feature type leaves the stack and the current feature untouched.
            if (newFeature == null)
            {
                return null;
            }

            // Force to unload unused in .NET pool
            GC.Collect();

            // Deactivate current feature first
            if (Features.Count > 0)
            {
                // The current top is removed and deactivated before the new feature is activated,
                // so two features are never active at the same time.
                backupFeature = Features.Pop();
                if (backupFeature != null)
                {
                    if (backupFeature.IsModeActive)
                    {
                        backupFeature.Deactivate(false);
                    }
                }
            }

            // Stack.ToArray lists items top first, so the remaining features are snapshotted here
            // to allow a rollback. Example: with A, B, C on the stack (A on top), A is popped and
            // backup holds B, C.
            IFeature[] backup = this.Features.ToArray();

            // A successful change discards everything that was below, leaving the new feature
            // alone on the stack.
            this.Features.Clear();
            this.Features.Push(newFeature);
            newFeature.IsStacked = false;

            // When PreHandleActivate returns false, the feature did not decide activation itself,
            // so Activate is called; when it returns true, its out value is the result.
            if (newFeature.PreHandleActivate(backupFeature, out activate) == false)
            {
                activate = newFeature.Activate(backupFeature);
            }

            if (activate == true)
            {
                // The low-memory check is queued on the main form rather than run inside this
                // call.
                m_mainForm.BeginInvoke(new Action(() => {
                    Application.CheckForLowMemory(true);
                }));
            }
            else
            {
                // A feature that failed to activate may still be partly active, so it is shut down
                // before the old stack is restored.
                if (newFeature.IsModeActive)
                {
                    newFeature.Deactivate(false);
                }

                // In case of failed, the stack needs to be new and bring back the earlier one
                if (backupFeature == null)
                {
                    return null;
                }
                this.Features.Clear();
                // The snapshot is pushed from its last element back to its first, and then the old
                // top is pushed. Example: backup B, C gives C, then B, then A, which restores A,
                // B, C with A on top.
                for (int i = backup.Count() - 1; i >= 0; i--)
                {
                    this.Features.Push(backup[i]);
                }
                this.Features.Push(backupFeature);
                // The restored feature is told which feature it is returning from.
                backupFeature.Activate(newFeature);

                return backupFeature;
            }
            
            return newFeature;
        }

        /// <summary>
        /// Pushes the new feature above the current one; a null args throws when FeatureID is read.
        /// </summary>
        public IFeature StackFeature(Object sender, IChangeFeatureArgs args)
        {
            // Create the mode as instructed from the event data, if cannot create, return null
            IFeature newFeature = this.CreateFeature(args.FeatureID);

            if (newFeature == null)
            {
                return null;
            }

            bool activate = false;

            IFeature backupFeature = null;

            if (Features.Count > 0)
            {
                // Peek keeps the current feature on the stack below the new one, so PopFeature can
                // return to it later; it is deactivated without first checking IsModeActive.
                backupFeature = Features.Peek();
                if (backupFeature != null)
                {
                    backupFeature.Deactivate(false);
                }
            }

            // Push current new mode into stack
            this.Features.Push(newFeature);
            // Marks the feature as stacked; ChangeFeature sets this flag to false.
            newFeature.IsStacked = true;

            // Evaluate whether this new mode has Active() implementation, if true, let it's activate fist
            if (newFeature.PreHandleActivate(backupFeature, out activate) == false)
            {
                activate = newFeature.Activate(backupFeature);
            }

            if (activate == false)
            {
                // A stacked mode that failed and is still on top leaves the stack, and the one below is activated again
                if (Features.Count > 0 && Features.Peek() == newFeature)
                {
                    if (newFeature.IsModeActive)
                    {
                        newFeature.Deactivate(false);
                    }

                    Features.Pop();
                    if (backupFeature != null)
                    {
                        backupFeature.Activate(newFeature);
                    }
                }

                // A failed stack attempt returns null even when the previous feature was
                // reactivated.
                return null;
            }

            return newFeature;
        }

        public IFeature PopFeature(Object sender, IChangeFeatureArgs args)
        {
            // The bottom feature is never popped, so the stack always keeps at least one entry.
            if (Features.Count < 2)
            {
                return null;   // Don't allow return back to the main screen
            }

            IFeature backupFeature = Features.Pop();
            IFeature currentFeature = Features.Peek();

            if (backupFeature != null)
            {
                if (backupFeature.IsModeActive)
                {
                    backupFeature.Deactivate(false);
                }
            }

            GC.Collect();

            bool activate;
            // A return counts as successful only if Activate and then RestorePreviousState both
            // succeed; RestorePreviousState is skipped when Activate fails.
            if (currentFeature.PreHandleActivate(backupFeature, out activate) == false)
            {
                activate = currentFeature.Activate(backupFeature) && currentFeature.RestorePreviousState();
            }
            
            if (activate == false)
            {
                if (currentFeature.IsModeActive)
                {
                    currentFeature.Deactivate(false);
                }

                // On failure the feature below is removed as well, and the popped one is pushed
                // back in its place. Example: A, B, C with A on top, where B fails to activate,
                // ends as A, C.
                Features.Pop();

                if (backupFeature == null)
                {
                    return null;
                }

                // The popped mode is brought back and activated again
                backupFeature.Activate(null);
                Features.Push(backupFeature);
                return backupFeature;
            }

            return currentFeature;
        }

        /// <summary>
        /// Returns null for any type not listed, which callers treat as refusing the change.
        /// </summary>
        private IFeature CreateFeature(FEATURE_TYPE FeatureType)
        {
            IFeature newFeature = null;
            switch (FeatureType)
            {
                case FEATURE_TYPE.FEATURE_NEW_FXL_MAP:
                    // The boolean passed to MeasureFXLMapFeature and MeasureFXLNoMapFeature is
                    // true for the NEW feature types and false for the EXISTING ones.
                    newFeature = new MeasureFXLMapFeature(true);
                    break;
                case FEATURE_TYPE.FEATURE_EXISTING_FXL_MAP:
                    newFeature = new MeasureFXLMapFeature(false);
                    break;
                case FEATURE_TYPE.FEATURE_CODE_FXL_MAP:
                    newFeature = new MeasureExistingLineFeature();
                    break;
                case FEATURE_TYPE.FEATURE_NEW_FXL_NO_MAP:
                    newFeature = new MeasureFXLNoMapFeature(true);
                    break;
                case FEATURE_TYPE.FEATURE_EXISTING_FXL_NO_MAP:
                    newFeature = new MeasureFXLNoMapFeature(false);
                    break;
                case FEATURE_TYPE.FEATURE_CODE_FXL_NO_MAP:
                    newFeature = new StakeTapHandler();
                    break;
                case FEATURE_TYPE.FEATURE_COGO_KEYIN_OCCUPY:
                    newFeature = new PointSelectionFeature();
                    break;
                case FEATURE_TYPE.FEATURE_COGO_KEYIN_BACKSIGHT:
                    newFeature = new FeatureVariantEleven();
                    break;
                case FEATURE_TYPE.FEATURE_COGO_KEYIN_SIGHTING:
                    newFeature = new RoadReferenceLineFeature();
                    break;
                case FEATURE_TYPE.FEATURE_CHECK_LINE:
                    newFeature = new CheckLineFeature();
                    break;
                case FEATURE_TYPE.FEATURE_CHECK_POINT:
                    newFeature = new CheckPointFeature();
                    break;
                case FEATURE_TYPE.FEATURE_CHECK_POINT_MAP:
                    newFeature = new CheckLineFeature2();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_POINT:
                    newFeature = new StakeoutPointFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_SURFACE:
                    newFeature = new StakeoutSurfaceFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_LINE:
                    newFeature = new AlignmentStakeoutFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_LINE_SIDE_SLOPE:
                    newFeature = new SideSlopeStakeoutFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_CATCH_POINT:
                    newFeature = new StakeoutCatchPointFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_SIDE_SLOPE_STAKE:
                    newFeature = new StakeoutPointSideSlopeFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_LINE_CATCH_POINT:
                    newFeature = new CatchPointStakeoutFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_ROAD_XSECTION:
                    newFeature = new StakeoutRoadXSectionFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_ROAD:
                    newFeature = new StakeoutRoadFeature2();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_ROAD_CATCH_POINT:
                    newFeature = new StakeoutRoadCatchPointFeature();
                    break;
                case FEATURE_TYPE.FEATURE_MEASURE_CP:
                    newFeature = new MeasureControlPointFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_SELECT_DESIGN_ELEMENT:
                    newFeature = new FeatureVariantFortyThree();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_DUAL_CATCH_POINT:
                    newFeature = new DualStakeCatchPointFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_BATTER_RAIL:
                    newFeature = new BatterRailStakeoutFeature();
                    break;
                case FEATURE_TYPE.FEATURE_OPEN_WORK_ORDER:
                    newFeature = new OpenWorkOrderFeature();
                    break;
                case FEATURE_TYPE.FEATURE_COGO_STAKE_REFERENCE_STRING:
                    newFeature = new StakeoutRoadFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_START:
                    newFeature = new StakeoutStartFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_POINT_MENU:
                    newFeature = new StakeoutPointMenuFeature();
                    break;
                case FEATURE_TYPE.FEATURE_COGO_STAKE_SLOPE_STAKE:
                    newFeature = new StakeoutSelectionTask();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_POINT_ON_LINE:
                    newFeature = new StakeoutPointOnLineFeature();
                    break;
                case FEATURE_TYPE.FEATURE_STAKE_OUT_PLANE:
                    newFeature = new StakeoutPlaneFeature();
                    break;
                default:
                    return null;
            }
            if (newFeature != null)
            {
                // Each feature is initialised with the shared Application and map manager, and its
                // change and stack requests are routed back to this controller, so it can replace
                // or stack features and read the current top.
                newFeature.Init(FeatureController.Application, m_mapManager, this);
                newFeature.ChangeFeature += new ChangeModeHandler(ChangeFeature);
                newFeature.StackFeature += new ChangeModeHandler(StackFeature);
                newFeature.TopFeature = GetTopFeature;
                return newFeature;
            }
            else
            {
                return null;
            }
        }
    }
}
