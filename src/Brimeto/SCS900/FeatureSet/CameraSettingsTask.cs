/*
 * Builds a settings panel of drop-down lists for camera flash, resolution, white balance,
 * brightness, contrast and saturation, each built only when the matching Show flag on the task's
 * CameraSettingsArgs is set. OnCreatePanel fills each list from the ranges and value lists on the
 * args and preselects the item that matches the current static parameter on CameraSettingsArgs.
 * Only after that does it subscribe the list's change handler. Each handler turns the new
 * selection back into a value and writes it with SetIntParamValue or SetBoolParamValue, so
 * settings are stored as the user changes them. Resolution is stored as an X,Y pair that is
 * swapped for display on portrait screens.
 */
using System;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

namespace Brimeto.SCS900.FeatureSet
{
    public class CameraSettingsTask : WorkflowPanelTask
    {
        private IGCComboBoxControl cameraFlashComboBox;
        private IGCComboBoxControl cameraResolutionComboBox;
        private IGCComboBoxControl cameraWhiteBalanceComboBox;
        private IGCComboBoxControl cameraBrightnessComboBox;
        private IGCComboBoxControl cameraContrastComboBox;
        private IGCComboBoxControl cameraSaturationComboBox;
        /// <summary>
        /// Kept from OnCreatePanel so the resolution handler can check orientation later; it stays
        /// null until the panel is created.
        /// </summary>
        private IGCUIFactory UIFactory;

        public override NLSmartString TaskName => SCS900Strings.Task_CameraSettings;

        /// <summary>
        /// Casts the base Args, so it throws InvalidCastException if the task was given args of
        /// another type.
        /// </summary>
        public CameraSettingsArgs CameraArgs => (CameraSettingsArgs)this.Args;

        public CameraSettingsTask(IWorkflowArgs args)
            : base(args)
        {
        }

        protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
        {
            this.UIFactory = UIFactory;

            panel.ShouldHideTitle = true;

            // Compares the platform's internal name, ignoring case, with one fixed name; on a
            // match the flash and brightness lists are never built and their fields stay null.
            bool isPlatformWithoutFlashOrBrightness = string.Compare(UIFactory.Application.PlatformInternalName, XorStringDecoder.Decode("！＄＂—∂＂〠▃＂ｆ､ｱ＜ｩ＝Ｋｱ＜ｩ〱◴－∧ｦ〠◣＞Ｊ⃁◻", 63429), true) == 0;
            if (this.CameraArgs.ShowFlashSettings)
            {
                if (!isPlatformWithoutFlashOrBrightness)
                {
                    this.cameraFlashComboBox = this.CreateComboBoxControl(SCS900Strings.Lbl_CameraFlash);
                    this.cameraFlashComboBox.AddItem((INLFormattableSmartString)SCS900Strings.Value_Enabled);
                    this.cameraFlashComboBox.AddItem((INLFormattableSmartString)SCS900Strings.Value_Disabled);
                    // Index 0 is Enabled and index 1 is Disabled, following the order of the two
                    // AddItem calls; the flash handler depends on this same order.
                    this.cameraFlashComboBox.SelectedIndex = CameraSettingsArgs.FlashEnabled.BoolValue ? 0 : 1;
                    // Subscribed after the initial selection, so presetting SelectedIndex does not
                    // run the handler and rewrite the stored value; the other lists follow the
                    // same order.
                    this.cameraFlashComboBox.OnSelectedItemChanged += new EventHandler(this.cameraFlashComboBox_OnSelectedItemChanged);
                    panel.AddControl((IGCUIControl)this.cameraFlashComboBox);
                }
            }
            if (this.CameraArgs.ShowResolutionSettings)
            {
                this.cameraResolutionComboBox = this.CreateComboBoxControl(SCS900Strings.Lbl_CameraResolution);
                CameraResolution cameraResolution = this.CameraArgs.DefaultResolution;
                // On a portrait screen the stored X,Y pair is swapped, mirroring the swap in the
                // resolution handler; for example, stored X=1280, Y=720 is looked up as 720×1280.
                if (CameraSettingsArgs.ResolutionX.IsValid && CameraSettingsArgs.ResolutionY.IsValid)
                {
                    if (UIFactory.IsPortrait)
                        cameraResolution = new CameraResolution(CameraSettingsArgs.ResolutionY.IntValue, CameraSettingsArgs.ResolutionX.IntValue);
                    else
                        cameraResolution = new CameraResolution(CameraSettingsArgs.ResolutionX.IntValue, CameraSettingsArgs.ResolutionY.IntValue);
                    // A stored resolution that ResolutionValues does not offer falls back to
                    // DefaultResolution, and so does the case where X or Y is invalid.
                    if (this.CameraArgs.ResolutionValues.IndexOf(cameraResolution) < 0)
                        cameraResolution = this.CameraArgs.DefaultResolution;
                }
                // Sorts the args' ResolutionValues list in place by ascending pixel count, so the
                // list shows the smallest resolution first.
                this.CameraArgs.ResolutionValues.Sort(new Comparison<CameraResolution>(this.CompareResolutionResults));
                foreach (CameraResolution resolutionValue in this.CameraArgs.ResolutionValues)
                {
                    // A landscape screen shows every value; a portrait screen shows only values no
                    // wider than tall and below a fixed pixel-count limit. If the chosen
                    // resolution is filtered out, no item is selected.
                    if (!UIFactory.IsPortrait || resolutionValue.Width <= resolutionValue.Height && resolutionValue.Width * resolutionValue.Height < 6397440)
                    {
                        int position = this.cameraResolutionComboBox.AddItem((INLFormattableSmartString)new CameraHelper.ResolutionFormatter(false, resolutionValue));
                        if (resolutionValue == cameraResolution)
                            this.cameraResolutionComboBox.SelectedIndex = position;
                    }
                }
                this.cameraResolutionComboBox.OnSelectedItemChanged += new EventHandler(this.cameraResolutionComboBox_OnSelectedItemChanged);
                panel.AddControl((IGCUIControl)this.cameraResolutionComboBox);
            }
            if (this.CameraArgs.ShowWhiteBalanceSettings)
            {
                this.cameraWhiteBalanceComboBox = this.CreateComboBoxControl(SCS900Strings.Lbl_CameraWhiteBalance);
                int selectedWhiteBalance = CameraSettingsArgs.USE_AUTO;
                if (CameraSettingsArgs.WhiteBalance.IsValid)
                    selectedWhiteBalance = CameraSettingsArgs.WhiteBalance.IntValue;
                // The first entry is the auto entry, with value 0 and UseAuto set; it is selected
                // only when the stored value is USE_AUTO.
                int position1 = this.cameraWhiteBalanceComboBox.AddItem((INLFormattableSmartString)new CameraHelper.WhiteBalanceFormatter(new CameraVideoProperty(0, true, false)));
                if (selectedWhiteBalance == CameraSettingsArgs.USE_AUTO)
                    this.cameraWhiteBalanceComboBox.SelectedIndex = position1;
                foreach (int whiteBalanceValue in CameraHelper.KnownWhiteBalanceValues)
                {
                    CameraVideoProperty cameraVideoProperty = new CameraVideoProperty(whiteBalanceValue, false, false);
                    int position2 = this.cameraWhiteBalanceComboBox.AddItem((INLFormattableSmartString)new CameraHelper.WhiteBalanceFormatter(cameraVideoProperty));
                    // A stored value that is neither USE_AUTO nor one of KnownWhiteBalanceValues
                    // leaves the list with nothing selected.
                    if (selectedWhiteBalance != CameraSettingsArgs.USE_AUTO && whiteBalanceValue == selectedWhiteBalance)
                        this.cameraWhiteBalanceComboBox.SelectedIndex = position2;
                }
                this.cameraWhiteBalanceComboBox.OnSelectedItemChanged += new EventHandler(this.cameraWhiteBalanceComboBox_OnSelectedItemChanged);
                panel.AddControl((IGCUIControl)this.cameraWhiteBalanceComboBox);
            }
            // Brightness is skipped on the matched platform, as flash is.
            if (this.CameraArgs.ShowBrightnessSettings && !isPlatformWithoutFlashOrBrightness)
            {
                this.cameraBrightnessComboBox = this.CreateSettingsCombo(panel, SCS900Strings.Lbl_CameraColorBrightness, CameraSettingsArgs.Brightness, this.CameraArgs.BrightnessRange);
                this.cameraBrightnessComboBox.OnSelectedItemChanged += new EventHandler(this.cameraBrightnessComboBox_OnSelectedItemChanged);
            }
            if (this.CameraArgs.ShowContrastSettings)
            {
                this.cameraContrastComboBox = this.CreateSettingsCombo(panel, SCS900Strings.Lbl_CameraColorContrast, CameraSettingsArgs.Contrast, this.CameraArgs.ContrastRange);
                this.cameraContrastComboBox.OnSelectedItemChanged += new EventHandler(this.cameraContrastComboBox_OnSelectedItemChanged);
            }
            if (this.CameraArgs.ShowSaturationSettings)
            {
                this.cameraSaturationComboBox = this.CreateSettingsCombo(panel, SCS900Strings.Lbl_CameraSaturation, CameraSettingsArgs.Saturation, this.CameraArgs.SaturationRange);
                this.cameraSaturationComboBox.OnSelectedItemChanged += new EventHandler(this.cameraSaturationComboBox_OnSelectedItemChanged);
            }

            return true;
        }

        /// <summary>
        /// Orders by Width × Height and returns -1, 0 or 1; for example, 640×480 (307200 pixels)
        /// against 1280×720 (921600) gives -1. Different shapes with equal pixel counts compare as
        /// 0.
        /// </summary>
        private int CompareResolutionResults(CameraResolution x, CameraResolution y)
        {
            int xPixelCount = x.Width * x.Height;
            int yPixelCount = y.Width * y.Height;
            return xPixelCount >= yPixelCount ? (xPixelCount <= yPixelCount ? 0 : 1) : -1;
        }

        private IGCComboBoxControl CreateSettingsCombo(IGCExpandablePanel panel, NLSmartString label, IntParam param, CameraVideoPropertyRange paramRange)
        {
            IGCComboBoxControl comboBox = this.CreateComboBoxControl(label);

            int currentValue = param.IntValue;

            // USE_DEFAULT is replaced by the range's default before matching, so the default item
            // is the one preselected.
            if (currentValue == CameraSettingsArgs.USE_DEFAULT)
                currentValue = paramRange.DefaultValue;

            // With auto support the auto entry is added first, at index 0; FavoriteEnabled is the
            // flag GetIntValueForComboBoxSelection checks before it treats index 0 as auto.
            if (paramRange.SupportsAutoMode)
            {
                comboBox.FavoriteEnabled = true;
                comboBox.AddItem((INLFormattableSmartString)SCS900Strings.Item_CameraPropertyAuto, true, false);

                if (currentValue == CameraSettingsArgs.USE_AUTO)
                    comboBox.SelectedIndex = 0;
            }
            foreach (int rangeValue in paramRange.Values)
            {
                // The range's default value is shown through a fixed text template around the
                // number, and every other value as the bare number.
                int position = rangeValue != paramRange.DefaultValue ? comboBox.AddItem((INLFormattableSmartString)NLSmartString.From(rangeValue)) : comboBox.AddItem((INLFormattableSmartString)NLSmartString.FromFixedText(XorStringDecoder.Decode("⎥⒏⎊⎏∷ ⎐⎍⎞⎕⎊∰⎆⎝⎗⎜∱⎏⎛⎉∰", 58718), (NLSmartString)NLSmartString.From(rangeValue)));

                if (rangeValue == currentValue)
                    comboBox.SelectedIndex = position;
            }
            // If the current value matched no item, for example USE_AUTO on a range without auto
            // mode, the first item is selected; an empty list stays unselected.
            if (comboBox.SelectedIndex < 0 && comboBox.Items.Count<INLFormattableSmartString>() > 0)
                comboBox.SelectedIndex = 0;

            panel.AddControl((IGCUIControl)comboBox);

            return comboBox;
        }

        private void cameraFlashComboBox_OnSelectedItemChanged(object sender, EventArgs e)
        {
            this.SetBoolParamValue(CameraSettingsArgs.FlashEnabled, this.cameraFlashComboBox.SelectedIndex == 0);
        }

        private int GetIntValueForComboBoxSelection(IGCComboBoxControl comboBox)
        {
            int selectedValue;

            // Index 0 means auto only when the auto entry was added (FavoriteEnabled). Otherwise a
            // fixed text is removed from the item's text and the rest is parsed as an int;
            // int.Parse throws if that rest is not a plain integer.
            if (!comboBox.FavoriteEnabled || comboBox.SelectedIndex != 0)
                selectedValue = int.Parse(comboBox.SelectedItem.ToString().Replace(XorStringDecoder.Decode("１轹﹪でお﹨ろ﹥る﹥うて－よ仳を厲から", 62065), ""));
            else
                selectedValue = CameraSettingsArgs.USE_AUTO;
            return selectedValue;
        }

        private void cameraSaturationComboBox_OnSelectedItemChanged(object sender, EventArgs e)
        {
            this.SetIntParamValue(CameraSettingsArgs.Saturation, this.GetIntValueForComboBoxSelection(this.cameraSaturationComboBox));
        }

        private void cameraBrightnessComboBox_OnSelectedItemChanged(object sender, EventArgs e)
        {
            this.SetIntParamValue(CameraSettingsArgs.Brightness, this.GetIntValueForComboBoxSelection(this.cameraBrightnessComboBox));
        }

        private void cameraContrastComboBox_OnSelectedItemChanged(object sender, EventArgs e)
        {
            this.SetIntParamValue(CameraSettingsArgs.Contrast, this.GetIntValueForComboBoxSelection(this.cameraContrastComboBox));
        }

        private void cameraWhiteBalanceComboBox_OnSelectedItemChanged(object sender, EventArgs e)
        {
            // The selected formatter's UseAuto flag maps to USE_AUTO; otherwise its numeric value
            // is stored.
            int whiteBalanceValue = ((CameraHelper.WhiteBalanceFormatter)this.cameraWhiteBalanceComboBox.SelectedItem).Value.UseAuto ? CameraSettingsArgs.USE_AUTO : ((CameraHelper.WhiteBalanceFormatter)this.cameraWhiteBalanceComboBox.SelectedItem).Value.Value;
            this.SetIntParamValue(CameraSettingsArgs.WhiteBalance, whiteBalanceValue);
        }

        private void cameraResolutionComboBox_OnSelectedItemChanged(object sender, EventArgs e)
        {
            CameraResolution cameraResolution = ((CameraHelper.ResolutionFormatter)this.cameraResolutionComboBox.SelectedItem).Value;
            // Swapped back on a portrait screen so the stored X,Y keep the order OnCreatePanel
            // expects; a displayed 720×1280 is stored as X=1280, Y=720.
            if (this.UIFactory != null && this.UIFactory.IsPortrait)
            {
                this.SetIntParamValue(CameraSettingsArgs.ResolutionX, cameraResolution.Height);
                this.SetIntParamValue(CameraSettingsArgs.ResolutionY, cameraResolution.Width);
            }
            else
            {
                this.SetIntParamValue(CameraSettingsArgs.ResolutionX, cameraResolution.Width);
                this.SetIntParamValue(CameraSettingsArgs.ResolutionY, cameraResolution.Height);
            }
        }

        /// <summary>
        /// The change handlers have already written every value as selections changed, so the
        /// action only reports success.
        /// </summary>
        protected override bool OnAction() => true;
    }
}
