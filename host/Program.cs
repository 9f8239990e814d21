// The start: does the host application's part and no more. It creates the stand-in's application,
// UI factory, main form and map manager, creates the feature controller and calls Init, runs the
// workflow that its command line names (or, for a FEATURE_TYPE name, changes to that feature),
// prints its panel or screen, enters the Label=value arguments as a user would (Key=Enter presses
// a key on the main window; Point, Line, Stake, Measure, Station, Site, Position, Road, Utility, Node, Code and Design put what the job finds in the job
// and on the devices before it opens; Tap, Hold, Button, Shot and Photo hand it a map tap, a tap and hold, a left-bar or panel button, a shot and a picture;
// Answer gives the next message boxes' answers),
// presses accept (an Accept entry presses it where it stands, for a wizard's next step; a Cancel entry cancels there) and prints again.
namespace Brimeto.SCS900.Host
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;

    using System.Windows.Forms;

    using Brimeto.Notelib;
    using Brimeto.SCS900.Data.DataManagement;
    using Brimeto.SCS900.Driver.GPS;
    using Brimeto.SCS900.Driver.Instrument;
    using Brimeto.SCS900.Framework.Application;
    using Brimeto.SCS900.Framework.Data;
    using Brimeto.SCS900.Framework.Map;
    using Brimeto.SCS900.Framework.Position;
    using Brimeto.SCS900.Framework.Settings;
    using Brimeto.SCS900.Framework.Sounds;
    using Brimeto.SCS900.Framework.Workflow;
    using Brimeto.SCS900.Framework.WorkflowArgs;
    using Brimeto.SCS900.Testing.API;
    using Brimeto.SCS900.UI;

    public static class Program
    {
        public static int Main(string[] args)
        {
            return Run(args, Console.Out);
        }

        /// <summary>
        /// Runs the workflow named by <paramref name="args"/>[0] (a WORKFLOW_TYPE member or a
        /// workflow class name) with the Label=value entries that follow.
        /// </summary>
        public static int Run(string[] args, TextWriter output)
        {
            if (args.Length == 0)
            {
                output.WriteLine("usage: Brimeto.SCS900.Host <WORKFLOW_TYPE or workflow class> [Label=value ...]");
                return 2;
            }

            // The host loads the feature set plug-in.
            Assembly featureSet = Assembly.Load("Brimeto.SCS900.FeatureSet");
            GCUIFactory.Messages.Clear();
            var application = new StandInApplication { MainForm = new GCMainForm(), SoundManager = new SoundManager() };
            application.UIFactory = new GCUIFactory(application, application.MainForm);
            WorkflowManager.Instance.UIFactory = application.UIFactory;
            // The open work order's media folder, where its photos are kept: a folder of the user's temporary files.
            WOSettings.Instance.MediaPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "WorkOrderMedia")).FullName;
            mainForm = (GCMainForm)application.MainForm;

            // The host's display languages (here the installed ones), the one the program runs in active; the regional settings list them.
            var languages = CultureInfo.GetCultures(CultureTypes.NeutralCultures).Select(c => (IApplicationLanguage)new ApplicationLanguage(c.Name, c.NativeName, Encoding.UTF8)).ToList();
            application.LanguageController = new LanguageController(languages);
            application.LanguageController.SwitchLanguage(languages.Find(l => ((ITestLanguage)l).CultureName == CultureInfo.CurrentUICulture.TwoLetterISOLanguageName), false);
            featureSet.GetType("Brimeto.SCS900.FeatureSet.Workflows.RegionalSettingsTask").GetProperty("ApplicationLanguages").SetValue(null, application.LanguageController);

            Type featureType = featureSet.GetType("Brimeto.SCS900.FeatureSet.FEATURE_TYPE");
            IWorkflow workflow = null;
            object controller = null;
            try
            {
                if (Enum.TryParse(args[0], out WORKFLOW_TYPE type))
                {
                    workflow = WorkflowManager.Instance.CreateWorkflow(type);
                }
                else if (featureType == null || !Enum.GetNames(featureType).Contains(args[0]))
                {
                    if (!featureSet.GetTypes().Any(t => t.Name == args[0] && !t.IsAbstract && typeof(IWorkflow).IsAssignableFrom(t)))
                    {
                        output.WriteLine("'{0}' is neither a WORKFLOW_TYPE member, a workflow class nor a FEATURE_TYPE member", args[0]);
                        return 2;
                    }

                    workflow = WorkflowManager.Instance.CreateWorkflow(args[0]);
                }
            }
            catch (Exception e)
            {
                // The workflow's constructor failed.
                return Failed(output, e);
            }

            foreach (string entry in args.Skip(1))
            {
                string value;
                string label = Label(entry, out value);
                if (BeforeOpen.Contains(label) && !Prepare(label, value, application, output))
                {
                    return 1;
                }
            }

            var before = new HashSet<IGCPoint>(SCS900ShapeObjectDB.Instance.GetAllPoints(null));
            var linesBefore = new HashSet<string>(SCS900ShapeObjectDB.Instance.GetAllRegularPolylines().Select(LineText));
            try
            {
                Open(args[0], featureSet, featureType, application, workflow, ref controller, output);
                GlobalData.NewStakeObject = null; // what to stake is handed only while the feature opens
                GlobalData.NewMeasureLine = null;
                int result = Interact(args, output, workflow);

                // The points that the job stored, as the job's point list shows them.
                foreach (IGCPoint point in SCS900ShapeObjectDB.Instance.GetAllPoints(null).Where(p => !before.Contains(p)))
                {
                    output.WriteLine("stored: {0} N {1:F3} E {2:F3} Z {3}", point.Name, point.Location.y, point.Location.x, point.Location.z < -1e27 ? "?" : point.Location.z.ToString("F3"));
                }

                // The lines that the job stored or went on with, each with its points.
                foreach (string line in SCS900ShapeObjectDB.Instance.GetAllRegularPolylines().Select(LineText).Where(l => !linesBefore.Contains(l)))
                {
                    output.WriteLine("stored line: {0}", line);
                }

                return result;
            }
            catch (InvalidOperationException e) when (e.InnerException != null)
            {
                return Failed(output, e.InnerException);
            }
            finally
            {
                GCUIFactory.NextAnswers.Clear();
                if (controller != null && workflow == null)
                {
                    Close(controller, output);
                }
            }
        }

        /// <summary>A job line as the start lists it: its name and its points.</summary>
        private static string LineText(IGCPolyline line)
        {
            return line + ": " + string.Join(" ", Enumerable.Range(0, line.PointCount).Select(i => line.GetPoint(i)?.Name));
        }

        /// <summary>The job stopped on an error of its own code: says where, as the host's error report does.</summary>
        private static int Failed(TextWriter output, Exception e)
        {
            e = (e as TargetInvocationException)?.InnerException ?? e;
            output.WriteLine("failed: {0} ({1} in {2}.{3})", e.Message, e.GetType().Name, e.TargetSite?.DeclaringType?.Name, e.TargetSite?.Name);
            return 1;
        }

        /// <summary>Creates the feature controller and calls Init, then starts the workflow or changes to the feature.</summary>
        private static void Open(string name, Assembly featureSet, Type featureType, StandInApplication application, IWorkflow workflow,
            ref object controller, TextWriter output)
        {
            // The host creates the feature controller, handing it the plug-in's component (version) controller;
            // a feature run starts on the work order feature.
            Type controllerType = featureSet.GetType("Brimeto.SCS900.FeatureSet.FeatureController");
            object created = controller = Activator.CreateInstance(controllerType);
            object home = Enum.Parse(featureType, "FEATURE_OPEN_WORK_ORDER");
            controllerType.GetMethod("Init").Invoke(created, new[] { application, application.UIFactory, application.MainForm,
                WorkflowManager.Instance.MapManager, home, home, Activator.CreateInstance(featureSet.GetType("Brimeto.SCS900.FeatureSet.VersionInfoController")) });
            if (workflow != null)
            {
                workflow.Start();
                return;
            }

            object change = Activator.CreateInstance(featureSet.GetType("FeatureChangeArgs"),
                BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, new[] { Enum.Parse(featureType, name) }, null);
            object shown = null;
            WorkflowManager.Instance.Invoke(() =>
            {
                ((IFeatureController)created).ActivateInitialFeature();
                shown = controllerType.GetMethod("ChangeFeature").Invoke(created, new[] { created, change });
            });
            output.WriteLine("feature: {0}", shown != null ? shown.GetType().Name : WorkflowManager.Instance.ActiveWorkflow != null ? "opening (its workflow shows)" : "not activated");
        }

        /// <summary>Enters the Label=value arguments (an Accept or Cancel entry presses accept or cancel where it stands), presses accept and prints what shows.</summary>
        private static int Interact(string[] args, TextWriter output, IWorkflow workflow)
        {
            Print(output);

            foreach (string entry in args.Skip(1))
            {
                string value;
                string label = Label(entry, out value);
                if (entry == "Accept")
                {
                    Accept(output, true);
                    continue;
                }

                if (entry == "Cancel")
                {
                    // The cancel (or close) of the workflow that shows, where it stands.
                    WorkflowManager.Instance.ActiveWorkflow?.Cancel();
                    continue;
                }

                if (label == "Button" && !Press(value))
                {
                    output.WriteLine("no button '{0}' on the left bar or the panel", value);
                    return 2;
                }

                if (label == "Button" || Hand(label, value) || BeforeOpen.Contains(label))
                {
                    continue;
                }

                IHeadlessControl control = FindControl(label, value);
                if (control == null)
                {
                    output.WriteLine("no control labelled '{0}'", label);
                    return 1;
                }

                WorkflowManager.Instance.Invoke(() => control.UserEnter(value));
            }

            if (args.Last() != "Accept")
            {
                Accept(output, args.Length > 1);
            }

            if (workflow != null)
            {
                output.WriteLine(workflow.IsFinished ? "finished: " + workflow.Result : "still open");
            }

            return 0;
        }

        /// <summary>Prints what was entered (where anything was), presses accept on the workflow that shows and prints what shows then.</summary>
        private static void Accept(TextWriter output, bool entered)
        {
            if (entered)
            {
                output.WriteLine("-- entered --");
                Print(output);
            }

            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            if (active != null)
            {
                active.Accept();
            }

            output.WriteLine("-- accept --");
            Print(output);
        }

        /// <summary>The entries that the job finds when it opens: job points and lines, what to stake or measure, the station, the site's projection, the position, the road, the utility line to check, the utility nodes, the job's codes, the design.</summary>
        private static readonly string[] BeforeOpen = { "Point", "Line", "Stake", "Measure", "Station", "Site", "Position", "Road", "Utility", "Node", "Code", "Design" };

        private static string Label(string entry, out string value)
        {
            int split = entry.IndexOf('=');
            value = split < 0 ? string.Empty : entry.Substring(split + 1);
            return split < 0 ? entry : entry.Substring(0, split);
        }

        /// <summary>The numbers of a comma-separated value, from the first one on.</summary>
        private static double[] Numbers(string value, int first = 0)
        {
            return value.Split(',').Skip(first).Select(n => double.Parse(n, CultureInfo.InvariantCulture)).ToArray();
        }

        /// <summary>
        /// Point=NAME,N,E[,Z] (no Z: the missing elevation) and Line=NAME,P1,P2,... (in the job), Stake=NAME (the job point or line that the
        /// feature stakes, as a tap and hold's stake hands it), Station=N,E,Z,HI (the host supports an
        /// instrument, which is connected and set up there), Site=LAT,LON,N,E (the job's projection: that latitude and
        /// longitude in degrees at that grid position; the site calibrated on it), Position=N,E,Z[,SATS,HPREC,VPREC] (the receiver is connected and reports it),
        /// Utility=NAME,N1,E1,Z1,N2,E2,Z2 (a utility line of the job and its inspection data, picked to check), Node=NAME,N,E,Z (a utility node, a valve, of the job).
        /// </summary>
        private static bool Prepare(string label, string value, StandInApplication application, TextWriter output)
        {
            SCS900ShapeObjectDB db = SCS900ShapeObjectDB.Instance;
            string[] names = value.Split(',');
            string missing = label == "Line" ? names.Skip(1).FirstOrDefault(name => db.GetPointByName(name) == null) : null;
            if (label == "Point")
            {
                double[] point = Numbers(value, 1);
                db.CreateJobPoint(new NLLocation(point[1], point[0], point.Length > 2 ? point[2] : NLConstants.MissingValue), names[0]);
            }
            else if (label == "Line" && missing == null)
            {
                var line = new JobPolyline { Name = names[0], Type = PolylineType.Line };
                for (int i = 2; i < names.Length; i++)
                {
                    line.AddSegment(new JobSegment(db.GetPointByName(names[i - 1]), db.GetPointByName(names[i])));
                }

                db.AddJobPolyline(line);
                // As the job keeps a measured line: its data group (MeasureFXLMapFeature.CreateNewLine), its points' record type and curve flag.
                IShapeAttributeMap attributes = db.CreateAttributeMap(line);
                attributes[PolylineAttributes.DataGroup] = jobDataGroup.Line;
                attributes[PolylineAttributes.Description] = names[0];
                db.SetAttributeValues(line, attributes);
                foreach (IGCPoint point in names.Skip(1).Select(db.GetPointByName))
                {
                    attributes = db.CreateAttributeMap(point);
                    attributes[PointAttributes.RecordType] = new JOB_POINT_RECORD_TYPE(jobPointRecType.Measured, jobPointSubType.JOB_PT_ROUTELINE, jobPrecisionType.PrecisionBasic);
                    attributes[PointAttributes.Curve] = false;
                    db.SetAttributeValues(point, attributes);
                }
            }
            else if (label == "Stake")
            {
                GlobalData.NewStakeObject = (IGCShapeObject)db.GetPointByName(value) ?? db.GetLineByName(value);
                missing = GlobalData.NewStakeObject == null ? value : null;
            }
            else if (label == "Measure")
            {
                // As the map's tap and hold's measure line hands it (BaseFieldWorkFeature.ModifyMeasureLine): the line to go on
                // with (none for Measure= alone) and the last object type a line.
                GlobalData.NewMeasureLine = db.GetLineByName(value);
                missing = value.Length > 0 && GlobalData.NewMeasureLine == null ? value : null;
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(SaveObjectWorkflowArgs)).SetIntValue(SaveObjectWorkflowArgs.LastObjectType, (int)ObjectType.MeasureLine);
            }
            else if (label == "Station")
            {
                double[] station = Numbers(value);
                application.SupportsTS = true;
                InstrumentsInterface.TheInstruments.Connect();
                InstrumentsInterface.TheInstruments.SetStation(new NLLocation(station[1], station[0], station[2]));
                InstrumentsInterface.TheInstruments.HI = station[3];
            }
            else if (label == "Site")
            {
                double[] site = Numbers(value);
                db.GetProjectionEngine().LocalizationInitialization(NLMath.DEG2RAD(site[0]), NLMath.DEG2RAD(site[1]), 0.0, site[2], site[3], true, false, false, string.Empty, 0, string.Empty, string.Empty);
                // The job's site is calibrated on that projection (as a site calibration's apply leaves it), so its features measure with the receiver.
                db.GetProjectionEngine().LocalizationApplyAdjustmentToCoordinateSystem(string.Empty, string.Empty, 0);
            }
            else if (label == "Road")
            {
                // Road=NAME,N1,E1,Z1,N2,E2,Z2,STATION,OFFSET,HEIGHT,...: a straight road, its template (offset, height above the
                // centreline) selected at the station, as the host's road selection leaves it (StakeoutRoadSelectionWorkflow.LeaveRoad).
                double[] road = Numbers(value, 1);
                StakeoutRoadSelectionWorkflow.LeaveRoad(names[0], new NLLocation(road[1], road[0], road[2]), new NLLocation(road[4], road[3], road[5]), road[6], road.Skip(7).ToArray());
            }
            else if (label == "Utility")
            {
                // Utility=NAME,N1,E1,Z1,N2,E2,Z2: a utility line of the job and a run of its inspection data (its inspection collection named after it),
                // picked to check (as picking it leaves it).
                double[] ends = Numbers(value, 1);
                var line = new UtilityLinePolyline { Name = names[0], InspectionCollectionGuid = Guid.NewGuid() };
                line.AllInspectionCollections[line.InspectionCollectionGuid] = NLSmartString.FromFixedText(names[0]);
                line.AddSegment(new JobSegment(new LocationPoint(new NLLocation(ends[1], ends[0], ends[2]), "A"), new LocationPoint(new NLLocation(ends[4], ends[3], ends[5]), "B")));
                db.AddJobPolyline(line);
                IShapeAttributeMap attributes = db.CreateAttributeMap(line);
                attributes[PolylineAttributes.Description] = names[0];
                db.SetAttributeValues(line, attributes);
                db.InspectionDataManager.RunPolylines.Add(line);
                db.InspectionDataManager.ActivePolyline = line;
                db.InspectionDataManager.ActiveRunPolyline = line;
                db.InspectionDataManager.ActiveObject = line;
                GlobalData.NewCheckObject = line;
            }
            else if (label == "Node")
            {
                // Node=NAME,N,E,Z: a utility node (a valve) of the job's utility design, on the design map, where the check features find it.
                double[] node = Numbers(value, 1);
                db.SavePoint(new UtilityNodePoint(names[0], new NLLocation(node[1], node[0], node[2]), SupportedUtilityNodeType.Valve));
                WorkflowManager.Instance.CreateWorkflowArgsQuickModifier(typeof(MapOptionArgs)).SetBoolValue(MapOptionArgs.ShowDesignMap, true);
            }
            else if (label == "Code")
            {
                // Code=NAME,ATTRIBUTE,...: a point code of the job's FXL file with those text attributes, as the host loads the job's codes.
                var code = new FxlCode(names[0], FXLFILE_FEATURE.FXLFT_POINT);
                foreach (string attribute in names.Skip(1))
                {
                    code.AppendAttribute(new FXLStringAttribute { m_sName = attribute });
                }

                db.GetFxlFile().m_CodeLists.Add(code);
            }
            else if (label == "Design")
            {
                // Design=N,E,Z[,GRADE_E,GRADE_N]: the design surface loaded, a plane through that point (grades: rise per metre east and north).
                double[] plane = Numbers(value);
                db.DesignSurface = new DesignSurface { Origin = new NLLocation(plane[1], plane[0], plane[2]), GradeEast = plane.ElementAtOrDefault(3), GradeNorth = plane.ElementAtOrDefault(4) };
            }
            else if (label == "Position")
            {
                GPSInterface.TheReceivers.Connect();
                Hand(label, value);
            }

            if (missing != null)
            {
                output.WriteLine("nothing in the job named '{0}'", missing);
            }

            return missing == null;
        }

        /// <summary>
        /// Key=NAME (a key on the main window), Tap=N,E (on the map: the active workflow's task or else the
        /// feature takes it), Hold=N,E (a tap and hold on the map: the active workflow's task's, or else the feature's), Shot=HA,VA,SD (degrees, metres: the instrument
        /// hands it), Position=N,E,Z[,SATS,HPREC,VPREC] (the receiver reports it again), Menu=ENTRY (the entry with that text of
        /// the menu shown: the feature's, or a tap and hold's), Status=KIND (a click on that status bar item), Wait=SECONDS (the user
        /// waits, as for a static measurement's time), Photo=FILE (the camera shown takes that picture), Answer=A[,B,...] (the next
        /// message boxes answer these, in turn); false for any other label.
        /// </summary>
        private static bool Hand(string label, string value)
        {
            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            if (label == "Key")
            {
                WorkflowManager.Instance.Invoke(() => mainForm.UserKeyDown((Keys)Enum.Parse(typeof(Keys), value)));
            }
            else if (label == "Tap" || label == "Hold")
            {
                double[] tap = Numbers(value);
                var location = new NLLocation(tap[1], tap[0]);
                if (label == "Tap" && active?.CurrentTask is MapBasedWorkflowTask task)
                {
                    task.TapMap(location);
                }
                else
                {
                    // A hold goes to the active workflow's map task's map, else to the feature's.
                    GCMapFrame frame = (label == "Hold" ? (active?.CurrentTask as MapBasedWorkflowTask)?.CurrentMapControl?.MapFrame as GCMapFrame : null)
                        ?? mainForm.Frames.OfType<GCMapFrame>().LastOrDefault();
                    if (frame != null)
                    {
                        WorkflowManager.Instance.Invoke(() => (label == "Tap" ? (Action<NLLocation>)frame.MoveTo : frame.TapAndHold)(location));
                    }
                }
            }
            else if (label == "Shot")
            {
                double[] shot = Numbers(value);
                WorkflowManager.Instance.Invoke(() => InstrumentsInterface.TheInstruments.HandShot(new TSShotData
                {
                    m_dRawAngleRight = shot[0] * Math.PI / 180,
                    m_dRawZenithAngle = shot[1] * Math.PI / 180,
                    m_dRawSlopeDistance = shot[2],
                    m_bValidData = true,
                }));
            }
            else if (label == "Menu")
            {
                // The feature's menu (its feature button opens it when none shows), and the entry with that text.
                WorkflowManager.Instance.Invoke(() =>
                {
                    if (!mainForm.ShowingMenus())
                    {
                        mainForm.MenuButtons.OfType<GCBitmapButtonControl>().FirstOrDefault(b => b.Text.ToString() == "FeatureButton")?.PerformButtonClick();
                    }

                    mainForm.MenuItems?.OfType<GCMenuItem>().FirstOrDefault(m => m.Text.ToString() == value)?.UserChoose();
                });
            }
            else if (label == "Status")
            {
                // A click on the status bar's item of that kind (the measure mode's opens its menu).
                WorkflowManager.Instance.Invoke(() => mainForm.StatusBarItems.OfType<GCStatusBarItem>().FirstOrDefault(i => i.Kind == value)?.UserClick());
            }
            else if (label == "Photo")
            {
                // The camera of the panel shown takes that picture file, as it reports one taken.
                GCCameraControl camera = PanelControls().OfType<GCCameraControl>().FirstOrDefault();
                WorkflowManager.Instance.Invoke(() => camera?.UserPictureTaken(value));
            }
            else if (label == "Answer")
            {
                // The next message boxes answer these, one a box in turn (then their affirmative answer again).
                foreach (string answer in value.Split(','))
                {
                    GCUIFactory.NextAnswers.Enqueue((MessageBoxResultType)Enum.Parse(typeof(MessageBoxResultType), answer));
                }
            }
            else if (label == "Wait")
            {
                System.Threading.Thread.Sleep(TimeSpan.FromSeconds(Numbers(value)[0]));
            }
            else if (label == "Position")
            {
                // The latitude, longitude and height that the job's projection gives for the grid position; the
                // receiver stands still there, so it is the static position as well.
                double[] position = Numbers(value);
                double lat, lng, height;
                SCS900ShapeObjectDB.Instance.GetProjectionEngine().PlaneToGeodeticCoordinate(position[0], position[1], position[2], out lat, out lng, out height);
                var solution = new gpsRawData(lat, lng, height)
                {
                    m_bValidData = true,
                    m_iNumSatsUsedInPos = (int)position.ElementAtOrDefault(3),
                    m_dHRms = position.ElementAtOrDefault(4),
                    m_dVRms = position.ElementAtOrDefault(5),
                };
                WorkflowManager.Instance.Invoke(() => GPSInterface.TheReceivers.HandPosition(solution, new NLLocation(position[1], position[0], position[2]), true));
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>Button=NAME: the workflow's left-bar button of that UIBitmapButton member, else the panel button with that text; false when there is none.</summary>
        private static bool Press(string name)
        {
            var active = WorkflowManager.Instance.ActiveWorkflow as PanelBasedWorkflow;
            if (active != null && Enum.TryParse(name, out UIBitmapButton button) && active.LeftBarButtons.Any(b => b.Button == button))
            {
                active.PressLeftBarButton(button);
                return true;
            }

            IHeadlessControl pressed = PanelControls().FirstOrDefault(c => (c as GCButtonGroupControl)?.Texts.Contains(name) == true || (c is GCBitmapButtonControl && c.Label == name));
            if (pressed != null)
            {
                WorkflowManager.Instance.Invoke(() => pressed.UserEnter(name));
            }

            return pressed != null;
        }

        /// <summary>The host closes: the feature on top lets go of the devices, timers and main window.</summary>
        private static void Close(object controller, TextWriter output)
        {
            WorkflowManager.Instance.CloseAll();
            object top = controller.GetType().GetMethod("GetTopFeature").Invoke(controller, null);
            try
            {
                WorkflowManager.Instance.Invoke(() => top.GetType().GetMethod("Deactivate").Invoke(top, new object[] { false }));
            }
            catch (InvalidOperationException e)
            {
                output.WriteLine("closing: {0}", e.InnerException?.InnerException?.Message ?? e.Message);
            }
        }

        private static GCMainForm mainForm;

        /// <summary>What the main window shows: each bar's items (their label and value, or text).</summary>
        private static void PrintScreen(TextWriter output, string place, System.Collections.IEnumerable shown)
        {
            foreach (object item in shown ?? new object[0])
            {
                var items = (item as GCScrollingTopbarControl)?.Items.Cast<object>() ?? (item as GCFixedTopbarControl)?.Controls.Cast<object>();
                output.WriteLine("  {0}: {1}", place, items == null ? Describe(item) : string.Join(" | ", items.Select(Describe)));
            }
        }

        private static string Describe(object item)
        {
            object text = (item?.GetType().GetProperty("Text") ?? item?.GetType().GetProperty("Kind"))?.GetValue(item);
            return item is IHeadlessControl control ? control.ToString() : text != null ? text.ToString() : item?.GetType().Name;
        }

        /// <summary>
        /// The control with that label; else, in a row led by a drop-down of no label that shows that text (the road feature
        /// offset's kind of offset beside its box), the drop-down when the value is one of its items, else the row's box.
        /// </summary>
        private static IHeadlessControl FindControl(string label, string value)
        {
            IHeadlessControl labelled = PanelControls().FirstOrDefault(c => c.Label == label);
            if (labelled is GCStaticTextControl text)
            {
                // A row's label to the left of its box (the point edit's Lbl_PointName): the row, which types into its box.
                labelled = PanelControls().OfType<GCCompoundControl>().FirstOrDefault(r => r.Controls.Contains(text)) ?? labelled;
            }

            GCCompoundControl row = labelled != null ? null : PanelControls().OfType<GCCompoundControl>().FirstOrDefault(r =>
                r.Controls.FirstOrDefault() is GCComboBoxControl d && d.Label == string.Empty && d.Display == label);
            var lead = (GCComboBoxControl)row?.Controls[0];
            return labelled ?? (row == null ? null : lead.Items.Any(i => i.ToString() == value) ? lead : (IHeadlessControl)row);
        }

        /// <summary>The controls of the active workflow's panel, those inside compound controls too.</summary>
        private static IEnumerable<IHeadlessControl> PanelControls()
        {
            IGCExpandablePanel panel = WorkflowManager.Instance.ActiveWorkflow?.CurrentPanel;
            return panel == null ? Enumerable.Empty<IHeadlessControl>() : ((GCExpandablePanel)panel).AllControls().OfType<IHeadlessControl>();
        }

        private static void Print(TextWriter output)
        {
            IWorkflow active = WorkflowManager.Instance.ActiveWorkflow;
            if (active != null && active.CurrentPanel is GCExpandablePanel panel)
            {
                output.WriteLine("[{0}]", active.CurrentTask?.TaskName);
                foreach (IHeadlessControl control in panel.Controls.OfType<IHeadlessControl>())
                {
                    output.WriteLine("  {0}: {1}", control.Label, control.Display);
                }
            }

            PrintScreen(output, "topbar", mainForm.Topbars);
            PrintScreen(output, "leftbar", mainForm.Leftbars);
            PrintScreen(output, "status", mainForm.StatusBarItems);
            PrintScreen(output, "menu " + mainForm.MenuTitle, mainForm.MenuItems);
            foreach (var message in GCUIFactory.Messages)
            {
                output.WriteLine("message: {0}", message);
            }
        }
    }
}
