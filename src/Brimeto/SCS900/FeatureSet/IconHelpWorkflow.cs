/*
 * Shows a help panel that lists icons, each next to its multi-line description, taken from an
 * entry list in the workflow arguments. An entry whose first value names a bitmap button shows
 * that button in place of the icon. Clicking the button records its type in the static
 * IconHelpArgs.iconType and closes the panel through the cancel path. The workflow hides OK and
 * labels cancel as Close, so closing is the only way out.
 */
using System;

using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Data.RTF.UI;
using Brimeto.SCS900.Framework.RTF.Filter;

class IconHelpTask : WorkflowPanelTask
{
    public IconHelpTask(IWorkflowArgs args)
        : base(args)
    {
    }

    public override Brimeto.Notelib.NLSmartString TaskName
    {
        get
        {
            return SCS900Strings.Task_IconHelp;
        }
    }

    /// <summary>
    /// No text is entered on this panel, so the keyboard stays hidden.
    /// </summary>
    protected override bool ShouldShowKeyboard
    {
        get
        {
            return false;
        }
    }

    protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
    {
        // Context senstive help for this task. Pass in the art and the context
        // as the button, the user can click the bitmap for help relating to the
        // context help, or even select a different type of bitmap button to
        // modify the context.
        EntryItemList<NLSmartBitmap> iconList = base.GetData(XorStringDecoder.Decode("v ÷Ö¸0½þ¯»î", 59877)) as EntryItemList<NLSmartBitmap>;

        // The as-cast yields null if the data is missing or of another type; the panel is then
        // left empty, and creation still succeeds.
        if (iconList != null)
        {
            for (int index = 0; index < iconList.Count; index++)
            {
                EntryItem<NLSmartBitmap> item = iconList.GetByIndex(index);
                IGCCompoundControl grp = UIFactory.CreateCompoundControl();
                IGCBitmapControl icon = UIFactory.CreateBitmapControl();

                // The bitmap's text is a fixed prefix joined with the entry's own text.
                icon.SetBitmap(item.Key, false, XorStringDecoder.Decode("Ï=?<7‘¤«¤î­¾½", 59972) + item.ToSmartString());

                // With a null value list the plain icon is used; with an empty one neither icon
                // nor button is added, only the text.
                if (item.Values != null)
                {
                    if (item.Values.Count > 0)
                    {
                        // The first value is unboxed as a UIBitmapButton, which throws
                        // InvalidCastException if it holds another type; NotSet falls back to the
                        // plain icon.
                        UIBitmapButton btn = (UIBitmapButton)item.Values[0];

                        if (btn != UIBitmapButton.NotSet)
                        {
                            IGCBitmapButtonControl btnControl = UIFactory.CreateBitmapButtonControl(btn);
                            btnControl.Click += new EventHandler(this.OnIconSelected);
                            grp.AddLeftControl(btnControl);
                        }
                        else
                        {
                            grp.AddLeftControl(icon);
                        }
                    }
                }
                else
                {
                    grp.AddLeftControl(icon);
                }

                IGCStaticTextControl text = UIFactory.CreateStaticTextControl();

                text.StaticText = item.ToSmartString();
                text.IsMultiLine = true;
                grp.AddLeftControl(text);
                panel.AddControl(grp);
            }

        }
        return true;
    }

    protected void OnIconSelected(object sender, EventArgs e)
    {
        // The type goes into a static field, so it outlives this task and can be read after the
        // panel closes.
        IconHelpArgs.iconType = (sender as IGCBitmapButtonControl).ButtonType;
        base.SendCancelEvent();
    }

    protected override bool OnAction()
    {
        return true;
    }

}

namespace Brimeto.SCS900.FeatureSet
{
    public class IconHelpWorkflow : FeatureSingleTaskWorkflow
    {

        public IconHelpWorkflow(IWorkflowArgs args)
            : base(args, new IconHelpTask(args))
        {
            this.SetCancelButtonText(SCS900Strings.Btn_Close);
            this.ShowOkButton(false);
        }


    }


}
