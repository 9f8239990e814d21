/*
 * Defines a side slope workflow and a formattable value. The workflow runs a single panel task,
 * which is both its first and its last task. The value turns an integer range into display text
 * once, at construction, using either the slope formatter or the dimension formatter.
 */
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.Resources;
using Brimeto.Notelib;

namespace Brimeto.SCS900.FeatureSet
{
    //This workflow is used for line side slope or point side slope
    public class SideSlopeWorkflow : FeaturePanelBasedWorkflow
    {
        public override NLSmartString WorkflowName
        {
            get
            {
                return SCS900Strings.Workflow_DefineSideSlopes;
            }
        }
        
        public SideSlopeWorkflow(IWorkflowArgs args) : base(args)
        {
            // The same task instance is registered as both initial and final task, so the whole
            // workflow is that one panel.
            LineSideSlopePanelTask task = new LineSideSlopePanelTask(args);
            base.AddInitialTask(task);
            base.SetFinalTask(task);            
        }

        protected override bool OnWorkflowAccept()
        {
            return true;
        }
    }

    public class SearchWindowRangeNumber:INLFormattableSmartString
    {
        public int m_iRange;
        protected NLSmartString m_text;
        /// <summary>
        /// m_iRange is taken as degrees and converted to radians before formatting, so 90 is passed
        /// to the formatter as about 1.5708. The text is built only here, so later writes to the
        /// public m_iRange do not change what ToString or ToSmartString return.
        /// </summary>
        public SearchWindowRangeNumber(int iRange, bool isVertical = false)
        {
            m_iRange = iRange;
            if(isVertical)
            {
                m_text = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.SLOPE).ToString(NLMath.DEG2RAD(m_iRange), false, false);
            }
            else
            {
                m_text = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.DIMENSION).ToString(NLMath.DEG2RAD(m_iRange), false, false);
            }         
        }
        NLSmartString INLFormattableSmartString.ToSmartString()
        {
            return m_text;
        }

        public override string ToString()
        {
            return m_text.ToString();
        }
    }
}
