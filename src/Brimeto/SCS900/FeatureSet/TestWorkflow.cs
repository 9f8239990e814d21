/*
 * Defines two panel tasks and a workflow that runs one of them. ControlTableTask fills its panel
 * with a target bitmap and two three-column tables of static text, editable text, button groups
 * and checkboxes, built by identical loops that differ only in StartColumnStep (1, then 0).
 * ClickableBitmapTask registers a click handler on region 0 of a clickable bitmap and, on each
 * OnAction call, steps that region's bitmap index through 0 to 3 while toggling whether the region
 * accepts clicks. TestWorkflow creates a single ClickableBitmapTask and registers it as both the
 * initial and the final task.
 */
using System;
using Brimeto.Notelib;
using Brimeto.SCS900.FeatureSet;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.UI;

internal class ControlTableTask : WorkflowPanelTask
{
    public override NLSmartString TaskName
    {
        get { return NLSmartString.FromFixedText("My first task"); }
    }

    public ControlTableTask(IWorkflowArgs args) : base(args)
    {
    }

    /// <summary>
    /// Receives the row index of the pressed button, which is 2 or 3 because only those rows get
    /// button groups.
    /// </summary>
    protected void HandleButtonClick(int index)
    {
    }

    /// <summary>
    /// Adds a target bitmap 43 wide, then the two tables, to the panel in that order.
    /// </summary>
    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        var bitmap = UIFactory.CreateTargetBitmapControl();
        bitmap.AutoWidth = 43;
        panel.AddControl(bitmap);

        IGCStaticTextControl outputText;

        GCGUIControlTable table = new GCGUIControlTable();

        table.StartColumnStep = 1;
        // Widths 10, 20 and 27 define three columns, so each row below adds exactly three cells,
        // counting a skipped one.
        table.AddColumn(10);
        table.AddColumn(20);
        table.AddColumn(27);
        // Rows by i: 0 gets "0", "Hello World!" and an editable field; 1 gets "1", a skipped cell
        // and an editable field; 2 and 3 get the number, a "Button " label (empty for 3) and a
        // button group; 4 gets "4", "Checkbox " and a checkbox.
        for (int i = 0; i < 5; ++i)
        {
            table.AddRow();
            if (i <= 1)
            {
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.From(i);
                table.AddCell(outputText);
                if (i < 1)
                {
                    outputText = UIFactory.CreateStaticTextControl();
                    outputText.IsMultiLine = true;
                    outputText.StaticText = NLSmartString.FromFixedText("Hello World!");
                    table.AddCell(outputText);
                }
                else
                {
                    // Keeps the row aligned so the editable field still lands in the third column
                    // instead of shifting into the second.
                    table.SkipCell();
                }
                var editableText = UIFactory.CreateEditableTextControl();
                editableText.ValueWidthType = UIControlWidthType.Wide;
                table.AddCell(editableText);
            }
            else if (i > 1 && i <= 3)
            {
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.From(i);
                table.AddCell(outputText);
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                if (i < 3)
                {
                    outputText.StaticText = NLSmartString.FromFixedText("Button ");
                }
                else
                {
                    outputText.StaticText = NLSmartString.Empty;
                }
                table.AddCell(outputText);

                var buttons = UIFactory.CreateButtonGroupControl();
                // The handler captures this per-iteration copy; capturing the loop variable i
                // directly would give every handler the one shared variable, which holds 5 once
                // the loop ends.
                int index = i;
                buttons.AddButton(NLSmartString.FromFixedText("Push me!"), (s, e) => HandleButtonClick(index));
                table.AddCell(buttons);
            }
            else if (i >= 3 && i < 5)
            {
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.From(i);
                table.AddCell(outputText);
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.FromFixedText("Checkbox ");
                table.AddCell(outputText);

                var checkBox = UIFactory.CreateCheckBoxGroupControl();
                checkBox.AddCheckBox(NLSmartString.FromFixedText("Push me!"));
                table.AddCell(checkBox);
            }
        }
        panel.AddTable(table, UIFactory);

        // The second table repeats the first row for row; only StartColumnStep changes, to 0.
        table = new GCGUIControlTable();

        table.StartColumnStep = 0;
        table.AddColumn(10);
        table.AddColumn(20);
        table.AddColumn(27);
        for (int i = 0; i < 5; ++i)
        {
            table.AddRow();
            if (i <= 1)
            {
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.From(i);
                table.AddCell(outputText);
                if (i < 1)
                {
                    outputText = UIFactory.CreateStaticTextControl();
                    outputText.IsMultiLine = true;
                    outputText.StaticText = NLSmartString.FromFixedText("Hello World!");
                    table.AddCell(outputText);
                }
                else
                {
                    table.SkipCell();
                }
                var editableText = UIFactory.CreateEditableTextControl();
                editableText.ValueWidthType = UIControlWidthType.Wide;
                table.AddCell(editableText);
            }
            else if (i > 1 && i <= 3)
            {
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.From(i);
                table.AddCell(outputText);
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                if (i < 3)
                {
                    outputText.StaticText = NLSmartString.FromFixedText("Button ");
                }
                else
                {
                    outputText.StaticText = NLSmartString.Empty;
                }
                table.AddCell(outputText);

                var buttons = UIFactory.CreateButtonGroupControl();
                // Same per-iteration copy as in the first table, for the same closure reason.
                int index = i;
                buttons.AddButton(NLSmartString.FromFixedText("Push me!"), (s, e) => HandleButtonClick(index));
                table.AddCell(buttons);
            }
            else if (i >= 3 && i < 5)
            {
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.From(i);
                table.AddCell(outputText);
                outputText = UIFactory.CreateStaticTextControl();
                outputText.IsMultiLine = true;
                outputText.StaticText = NLSmartString.FromFixedText("Checkbox ");
                table.AddCell(outputText);

                var checkBox = UIFactory.CreateCheckBoxGroupControl();
                checkBox.AddCheckBox(NLSmartString.FromFixedText("Push me!"));
                table.AddCell(checkBox);
            }
        }
        panel.AddTable(table, UIFactory);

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
internal class ClickableBitmapTask : WorkflowPanelTask
{
    private IGCClickableBitmapControl m_bitmap;
    /// <summary>
    /// Next bitmap index to show on region 0; OnAction keeps it within 0 to 3 by resetting it on
    /// reaching 4.
    /// </summary>
    private int m_bitmapIndex = 0;

    public override NLSmartString TaskName
    {
        get { return NLSmartString.FromFixedText("My first task"); }
    }

    public ClickableBitmapTask(IWorkflowArgs args) : base(args)
    {
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        NLSmartString info = NLSmartString.FromFixedText("My first task");

        // Region 0 is the only region wired up; its clicks run BitmapMouseClick, which shows a
        // "Bitmap clicked" error message.
        m_bitmap.SetRegionClickEventHandler(0, new EventHandler(this.BitmapMouseClick));
        panel.AddControl(m_bitmap);

        return true;
    }

    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
        errorMsg = null;
        return true;
    }

    private void BitmapMouseClick(object sender, EventArgs e)
    {
        GetUIFactory().ShowErrorMessage(NLSmartString.FromFixedText("Bitmap clicked"));
    }

    protected override bool OnAction()
    {
        // The post-increment shows the current index and then advances it. Traced from 0: shows 0,
        // index 1, clicks disabled; shows 1, index 2, enabled; shows 2, index 3, disabled; shows
        // 3, index 4, enabled, then reset to 0. Clicks are therefore enabled while bitmap 1 or 3
        // is displayed.
        m_bitmap.SetRegionBitmapIndex(0, m_bitmapIndex++);
        if (m_bitmapIndex % 2 == 0)
            m_bitmap.EnableRegionClick(0, true);
        else
            m_bitmap.EnableRegionClick(0, false);
        if (m_bitmapIndex == 4)
            m_bitmapIndex = 0;
        // Returns false on every call, unlike the other tasks' OnAction.
        return false;
    }
}

namespace Brimeto.SCS900.FeatureSet
{
    public class TestWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get { return NLSmartString.FromFixedText("My first task"); }
        }

        public TestWorkflow(IWorkflowArgs args)
            : base(args)
        {
            ClickableBitmapTask panelTask = new ClickableBitmapTask(args);
            AddInitialTask(panelTask);

            SetFinalTask(panelTask);
        }
    }
}
