/*
 * Builds the calibration report panel from three optional workflow arguments read by key: a
 * tolerance flag, a message and a report title. When the message is missing or empty, a default
 * message is shown with no bitmap. Any other message gets an in-tolerance or out-of-tolerance
 * bitmap beside it. The Cancel button is hidden, and validation and action always succeed.
 */
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using System.Drawing;

class CalibrationReportPanelTask : WorkflowPanelTask
{
    private IGCCompoundControl Compound_Left;
    private IGCBitmapControl Bmp_OutOfTolerance = null;
    private IGCStaticTextControl Label_Description;
    private IGCStaticTextControl Label_Title;
    
    public override NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Workflow_CalibrationReport;
        }
    }

    public CalibrationReportPanelTask(IWorkflowArgs e)
        : base(e)
    {
        // Only the action button is left for leaving the panel.
        ShowCancelButton(false);
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        Label_Description = UIFactory.CreateStaticTextControl();
        Label_Description.IsMultiLine = true;
        Label_Description.HasBorder = false;
        Label_Description.TextColor = Color.Black;

        #region catching arguments
        bool isOutOfTolerance = false;
        // A missing key leaves the flag false, but a value under this key that is not a bool makes
        // the cast throw.
        if (Args.GetData("IsOutOfTolerance") != null)
        {
            isOutOfTolerance = (bool)Args.GetData("IsOutOfTolerance");
        }

        NLSmartString strMessage = NLSmartString.Empty;//leave empty if no data is assigned
        if (Args.GetData("Message") != null)
        {
            strMessage = (NLSmartString)Args.GetData("Message");
        }

        // A supplied but empty message falls back to the default just like a missing one, so the
        // title text is never empty.
        if (strMessage.IsEmpty())//user do not specify a message, use SCS900Strings
        {
            strMessage = SCS900Strings.Msg_ThreeMeasurementsNeed;
        }


        #endregion

        // creat a compound control
        Compound_Left = UIFactory.CreateCompoundControl();

        //check if dispaly-bitmap is needed
        bool useBmp = false;
        // This is a string comparison, so a caller who passes exactly the default text also gets
        // no bitmap.
        if (strMessage.ToString() != SCS900Strings.Msg_ThreeMeasurementsNeed.ToString())
        {
            useBmp = true;
        }

        if (useBmp)
        {
            Bmp_OutOfTolerance = UIFactory.CreateBitmapControl();
            //set bitmap to compound control
            Bmp_OutOfTolerance.SetBitmap(isOutOfTolerance ? SCS900Bitmaps.Out_Of_Tolerance : SCS900Bitmaps.In_Tolerance, true);
            Compound_Left.AddLeftControl(Bmp_OutOfTolerance);
        }

        //set text
        Label_Title = UIFactory.CreateStaticTextControl();
        Label_Title.IsMultiLine = true;
        Label_Title.HasBorder = false;
        //if using bmp, we need reserve width for bmp
        Label_Title.AutoWidth = useBmp ? 85 : 100;

        Label_Title.StaticText = strMessage;

        Compound_Left.AddLeftControl(Label_Title);

        panel.AddControl(Compound_Left);

        // Without a title the description label stays empty, but it is still added below the
        // compound control.
        if (Args.GetData("CheckReportTitle") != null)
        {
            Label_Description.StaticText = (NLSmartString)Args.GetData("CheckReportTitle");
        }

        panel.AddControl(Label_Description);
        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        return true;
    }

    protected override bool OnAction()
    {
        return true;
    }

}
