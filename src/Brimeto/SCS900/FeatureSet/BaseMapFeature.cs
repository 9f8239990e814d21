/*
 * Base for features that show one map frame, plan or cross-section, rather than taking
 * measurements: DoMeasure always returns false and PositionUpdated does nothing. Activate sets
 * CurrentMapType from InitMapType, calls the base and then marks the matching map active;
 * Deactivate clears temporary objects first and turns both maps off. AddMapFrames builds the frame
 * for CurrentMapType and hooks its handlers, and RemoveMapFrames detaches them. AddCancelButton
 * and RemoveCancelButton swap the menu between a lone cancel button and the home and feature
 * buttons. The helper methods draw points and lines into the cross-section map's temporary
 * database, passing plan locations through ConvertPlanCoordsToCurrentXS and dropping any that come
 * back null.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Map;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Framework.Position;
using Brimeto.SCS900.Resources;

using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    public abstract class BaseMapFeature : BaseMeasureFeature
    {
        #region Enums
        /// <summary>
        /// SetupMapType only sets the plan and cross-section maps, so ProfileMap leaves both
        /// inactive, and AddMapFrames gives every value except PlanMap the cross-section frame.
        /// </summary>
        protected enum MapType
        {
            PlanMap,
            XSectionMap,
            ProfileMap
        };

        #endregion

        /// <summary>
        /// Set by AddMapFrames and cleared to null by RemoveMapFrames, so callers must allow for
        /// null between those calls.
        /// </summary>
        IGCMapFrame mapFrame;
        /// <summary>
        /// Created the first time AddCancelButton runs and reused afterwards; null until then.
        /// </summary>
        protected IGCBitmapButtonControl m_cancelKey;
        /// <summary>
        /// Reset from InitMapType on every Activate but kept as it is across Reactivate.
        /// </summary>
        MapType currentMapType;

        /// <summary>
        /// Fixed to false for every map feature unless a subclass overrides it.
        /// </summary>
        protected override bool ShouldHandleGpsUpdate
        {
            get { return false; }
        }

        protected IGCMapFrame MapFrame
        {
            get { return mapFrame; }
        }

        protected MapType CurrentMapType
        {
            get { return currentMapType; }
            set { currentMapType = value; }
        }

        /// <summary>
        /// Subclasses override this to open in another view; it is read only at the start of
        /// Activate.
        /// </summary>
        protected virtual MapType InitMapType
        {
            get { return MapType.PlanMap; }
        }

        #region Constructor
        public BaseMapFeature() : base()
        {

        }
        #endregion

        #region Functions

        /// <summary>
        /// Leaves at most one of the two maps active: for PlanMap only the plan map, for
        /// XSectionMap only the cross-section map.
        /// </summary>
        void SetupMapType()
        {
            MapManager.GetPlanMap().Active = CurrentMapType == MapType.PlanMap;

            MapManager.GetXSectionMap().Active = CurrentMapType == MapType.XSectionMap;
        }

        void CleanOutMapType()
        {
            MapManager.GetPlanMap().Active = false;

            MapManager.GetXSectionMap().Active = false;
        }
        /// <summary>
        /// The type is set before base.Activate so the base sees the starting view; if the base
        /// fails, the map flags are left untouched.
        /// </summary>
        public override bool Activate(IFeature pPreviousMode)
        {
            CurrentMapType = InitMapType;

            if (base.Activate(pPreviousMode) == false)
                return false;

            SetupMapType();
            
            // Runs only after the map flags are set, so it sees the current view's active map.
            UpdateTempObjects(null);

            return true;
        }

        /// <summary>
        /// Unlike Activate, keeps whatever CurrentMapType a subclass last set.
        /// </summary>
        public override bool Reactivate()
        {
            if (base.Reactivate() == false)
                return false;

            SetupMapType();

            UpdateTempObjects(null);

            return true;
        }

        /// <summary>
        /// Temporary objects and alignment are removed even when base.Deactivate fails, but both
        /// maps are switched off only when it succeeds.
        /// </summary>
        public override bool Deactivate( bool bFromWorkflow )
        {
            RemoveTempObjects();
            RemoveMapAlignment(null);
            if (base.Deactivate(bFromWorkflow) == false)
                return false;

            CleanOutMapType();

            return true;
        }

        /// <summary>
        /// Map features never record a measurement.
        /// </summary>
        protected override bool DoMeasure(bool bManualClick, bool bAdvanceToNext)
        {
            return false;
        }

        protected override void AddLeftBars()
        {

        }

        protected override void AddMapFrames()
        {
            // For example, XSectionMap and ProfileMap both reach the default branch and get the
            // cross-section map frame.
            switch (CurrentMapType)
            {
                case MapType.PlanMap:
                    mapFrame = CreateMapFrame(MapManager.GetPlanMap());
                    break;
                default:
                    mapFrame = CreateMapFrame(MapManager.GetXSectionMap());
                    break;
            }

            m_mainForm.AddMapFrame(mapFrame);
            mapFrame.SetConverter(Converters.Instance);
            if (CurrentMapType == MapType.PlanMap)
            {
                // Tap-and-hold is wired only on the plan view; any other view clears it.
                mapFrame.tapAndHoldActionHandler = OnTapAndHold;
            }
            else
            {
                mapFrame.tapAndHoldActionHandler = null;
            }
            // Added with +=, so RemoveMapFrames must remove it before the next AddMapFrames, or
            // the handler would run once for each subscription.
            mapFrame.mousePositionUpdateHandler += OnNewMapPosition;

            if (mapFrame != null)
            {
                mapFrame.EnableBorderlessBackgroundBitmap(false);
            }
        }

        #region Main Menu
        /// <summary>
        /// Replaces all menu buttons with a single cancel button. The button is created only
        /// once and is then reused on later calls; its Click handler is attached on every call.
        /// </summary>
        protected virtual void AddCancelButton()
        {
            m_mainForm.SuspendLayout();
            m_mainForm.RemoveMenuButtons();

            // Lazy creation keeps one button instance for the life of the feature.
            if (m_cancelKey == null)
            {
                m_cancelKey = m_UIFactory.CreateCancelButton();
            }
            // Removing before adding leaves exactly one subscription however often this method
            // runs.
            m_cancelKey.Click -= new EventHandler(cancelClicked);
            m_cancelKey.Click += new EventHandler(cancelClicked);

            m_mainForm.AddMenuButtons(new IGCUIControl[] { m_cancelKey });

            if (mapFrame != null)
            {
                // The borderless background stays on while the cancel button is the only menu
                // button; RemoveCancelButton turns it off again.
                mapFrame.EnableBorderlessBackgroundBitmap(true);
            }

            m_cancelKey.BringToFront();
            // Virtual so subclasses can relabel the button; by this point m_cancelKey is never
            // null.
            SetCancelKeyText();

            m_mainForm.ResumeLayout();
        }

        /// <summary>
        /// Does nothing if the cancel button was never created; otherwise restores the home button
        /// and, only when m_addFeatureButton is set, a feature button, creating each one the first
        /// time it is needed.
        /// </summary>
        protected void RemoveCancelButton()
        {
            IGCBitmapButtonControl temp = m_cancelKey;

            if (temp != null)
            {
                m_cancelKey.Click -= new EventHandler(cancelClicked);
                m_mainForm.SuspendLayout();
                m_mainForm.RemoveMenuButtons();

                if (mapFrame != null)
                {
                    mapFrame.EnableBorderlessBackgroundBitmap(false);
                }

                if (m_homeKey == null)
                    m_homeKey = m_UIFactory.CreateHomeButton();

                if (m_featureKey == null)
                {
                    if (m_addFeatureButton)
                        m_featureKey = m_UIFactory.CreateFeatureButton();
                }

                m_mainForm.AddMenuButtons(new IGCUIControl[] { m_homeKey, m_featureKey });

                m_mainForm.ResumeLayout();
            }
        }

        protected override IGCMapFrame CurrentMapFrame()
        {
            return mapFrame;
        }

        #endregion
        protected override void RemoveMapFrames()
        {
            if (mapFrame != null)
            {
                mapFrame.mousePositionUpdateHandler -= OnNewMapPosition;
                mapFrame.tapAndHoldActionHandler = null;
                mapFrame = null;
            }
        }

        /// <summary>
        /// Subscribing is skipped while the cancel button is absent; unsubscribing tolerates a null
        /// button.
        /// </summary>
        protected override void EventSubscription(bool subscribe)
        {
            base.EventSubscription(subscribe);

            if (subscribe)
            {
                if (m_cancelKey == null)
                {
                    return;
                }
                
                m_cancelKey.Click += new EventHandler(cancelClicked);
            }
            else
            {
                if (m_cancelKey != null)
                {
                    m_cancelKey.Click -= new EventHandler(cancelClicked);
                }
            }
        }

        /// <summary>
        /// Only raises the flag; the cancel work is left to whatever reads IsCancelled.
        /// </summary>
        protected override void OnCancel()
        {
            IsCancelled = true;
        }

        /// <summary>
        /// Assumes m_cancelKey exists; Invalidate forces the new text to repaint.
        /// </summary>
        protected virtual void SetCancelKeyText()
        {
            m_cancelKey.Text = SCS900Strings.Btn_Cancel;
            m_cancelKey.Invalidate();
        }

        /// <summary>
        /// Empty hook that AddMapFrames attaches to the frame; subclasses override it to follow the
        /// pointer.
        /// </summary>
        protected virtual void OnNewMapPosition(object sender, MousePositionUpdateEventArgs e)
        {

        }

        protected void AddMapObjectToPlanMap(IMapObject mapObject)
        {
            MapManager.GetPlanMap().GetTemporaryDB().AddTempObject(mapObject);
        }

        protected void AddMapObjectToXSectionMap(IMapObject mapObject)
        {
            MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(mapObject);
        }

        /// <summary>
        /// Converts one plan location to the current cross-section and draws nothing when the
        /// conversion returns null.
        /// </summary>
        protected void AddSelectedPointToXSection(NLLocation loc, string name, Color color)
        {
            NLLocation xLoc = ConvertPlanCoordsToCurrentXS(loc);

            if (xLoc == null)
                return;

            AddSelectedPointToXSectionMap(xLoc, name, color);
        }

        protected void AddMapPointToXSection(NLLocation loc, Color color, bool bSelected)
        {
            NLLocation xLoc = ConvertPlanCoordsToCurrentXS(loc);

            if (xLoc == null)
                return;

            AddPointToXSectionMap(xLoc, color, bSelected);
        }

        /// <summary>
        /// Both endpoints must convert; if either gives null, no line is added.
        /// </summary>
        protected void AddMapLineToXSection(NLLocation loc1, NLLocation loc2, Color color, bool bSelected)
        {
            NLLocation xLoc1 = ConvertPlanCoordsToCurrentXS(loc1);
            NLLocation xLoc2 = ConvertPlanCoordsToCurrentXS(loc2);

            if (xLoc1 == null || xLoc2 == null)
                return;

            AddLineToXSectionMap(xLoc1, xLoc2, color, bSelected);
        }

        protected void AddDottedMapLineToXSection(NLLocation loc1, NLLocation loc2, Color color)
        {
            NLLocation xLoc1 = ConvertPlanCoordsToCurrentXS(loc1);
            NLLocation xLoc2 = ConvertPlanCoordsToCurrentXS(loc2);

            if (xLoc1 == null || xLoc2 == null)
                return;

            AddDottedLineToXSectionMap(xLoc1, xLoc2, color);
        }

        /// <summary>
        /// Adds nothing outside the cross-section view or for a null location; draws a selected,
        /// always-visible point at medium pen width.
        /// </summary>
        protected void AddSelectedPointToXSectionMap(NLLocation xLoc, string name, Color color)
        {
            if (!IsInXSView)
                return;

            if (xLoc == null)
                return;

            MapPoint point = new MapPoint();
            point.SelectFlag = true;
            point.Color = color;
            point.Name = name;
            point.PointWidth = UIFactory.GetMapPenWidth(UIMapPenWidth.medium);
            point.Location = xLoc;
            point.AlwaysDrawFlag = true;

            if (string.IsNullOrEmpty(name) == false)
            {
                point.Name = name;
            }

            MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(point);
        }

        /// <summary>
        /// Draws a thin, always-visible selection point; returns early outside the cross-section
        /// view or for a null location.
        /// </summary>
        protected void AddPointToXSectionMap(NLLocation loc, Color color, bool bSelected)
        {
            if (!IsInXSView)
                return;

            if (loc == null)
                return;

            MapXSectionSelectionPoint point = new MapXSectionSelectionPoint();

            point.Location = loc;
            point.PointWidth = UIFactory.GetMapPenWidth(UIMapPenWidth.thin);
            point.Color = color;
            point.AlwaysDrawFlag = true;

            MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(point);
        }

        /// <summary>
        /// bSelected picks the pen: lineMedium when true, lineThin when false.
        /// </summary>
        protected void AddLineToXSectionMap(NLLocation loc1, NLLocation loc2, Color color, bool bSelected)
        {
            if (!IsInXSView)
                return;
            MapLine line = new MapLine();

            line.Location1 = loc1;
            line.Color = color;
            line.Location2 = loc2;

            UIMapPenWidth width = bSelected ? UIMapPenWidth.lineMedium : UIMapPenWidth.lineThin;

            line.LineWidth = UIFactory.GetMapPenWidth(width);

            MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
        }

        /// <summary>
        /// Same thin line as AddLineToXSectionMap with bSelected false, but drawn dashed.
        /// </summary>
        protected void AddDottedLineToXSectionMap(NLLocation loc1, NLLocation loc2, Color color)
        {
            if (!IsInXSView)
                return;
            MapLine line = new MapLine();

            line.Location1 = loc1;
            line.Location2 = loc2;
            line.LineWidth = UIFactory.GetMapPenWidth(UIMapPenWidth.lineThin);
            line.Color = color;
            line.DashStyle = System.Drawing.Drawing2D.DashStyle.Dash;

            MapManager.GetXSectionMap().GetTemporaryDB().AddTempObject(line);
        }

        #region UI Strings

        /// <summary>
        /// Returning null means this feature supplies no status bar item.
        /// </summary>
        protected override IGCStatusBarItem GetFeatureStatusItem()
        {
            return null;
        }

        protected override void FeatureStatusItemClicked(object sender, MouseEventArgs e)
        {

        }
        #endregion
        #endregion

        /// <summary>
        /// Position updates are ignored, which matches ShouldHandleGpsUpdate returning false.
        /// </summary>
        public override void PositionUpdated(IPosition data, IPosition lastData, NLLocation newLoc)
        {
            
        }
    }
}
