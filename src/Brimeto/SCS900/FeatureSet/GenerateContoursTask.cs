using System;
using Brimeto.Notelib;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework;
using Brimeto.SCS900.Framework.Model;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.Converter;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Framework.Map;

namespace Brimeto.SCS900.FeatureSet
{
  // UI class
  public class GenerateContoursTask: BaseCogoTask
  {
    // UI Elements
    private IGCEditableTextControl intervalControl = null;

    private GenerateContoursModel contoursModel;

    protected override NLSmartString InitFirstRowText
    {
      get 
      {
        return SCS900Strings.Lbl_GenerateMeasuredContours;
      }
    }

    protected override NLSmartString InitSecondRowText
    {
      get 
      {
        return null;
      }
    }

    protected override ICogoModel DataModel
    {
      get 
      {
        return contoursModel;
      }
    }

    public GenerateContoursTask(IWorkflowArgs args) : base(args)
    {
    }

    protected override void OnInit()
    {
      base.OnInit();
      contoursModel = new GenerateContoursModel();
      NLSmartString errorMsg;
      contoursModel.GenerateContours(out errorMsg);

      CurrentUIFactory.GetActiveForm().BeginInvoke((Action)(ShowMinIntervalInfo));
    }

    private void ShowMinIntervalInfo()
    {
      NLSmartString minVal = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CUOMDefault).ToString(contoursModel.MinDistInterval);
      ShowInfoMessage(SCS900Strings.Lbl_GenerateContoursMsgFormat(minVal));
    }

    protected override void OnDestroy()
    {
      contoursModel = null;

      intervalControl = null;

      // restore view to what it was before, and clear surface
      IGCAlignmentBasedMap planMap = m_mapManager.GetPlanMap();
      planMap.SetUserDefinedContours(null);
      planMap.ClearSurfaceInView();

      // restore surface generation for design contours
      if (MapOptionArgs.ShowDesignContours.BoolValue)
      {
        m_mapManager.GetPlanMap().GenerateSurfaceInView();
      }

      ((IGCMap)m_mapManager.GetPlanMap()).Redraw();

      base.OnDestroy();
    }

    // Create Task UI
    protected override void OnUpdateSecondTopControl(IGCCompoundControl topControl, IGCUIFactory UIFactory)
    {
      if (intervalControl == null)
      {
        intervalControl = UIFactory.CreateEditableTextControl(true);
        intervalControl.LabelText = SCS900Strings.Lbl_ContourElevIntervalFormat(Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CUOMDefault).ToString(contoursModel.MinDistInterval, false, false));
        intervalControl.ValueWidthType = UIControlWidthType.Wide;
        intervalControl.ValueText = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CUOMDefault).ToString(contoursModel.MinDistInterval);
      }

      topControl.AddLeftControl(intervalControl);
    }

    // Validate Form Data
    protected override bool OnValidateData(out NLSmartString errorMsg)
    {
      errorMsg = null;

      // Validate distInterval
      double distInterval = Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CUOMDefault).FromString(intervalControl.ValueText.ToString());

      if (contoursModel.MinDistInterval > distInterval && !NLMath.IsSameDistance(contoursModel.MinDistInterval, distInterval))
      {
        NLCompoundSmartString errMsg = SCS900Strings.Err_ValueOutsideMinRangeFormat(Formatters.Instance.GetDoubleFormatter(DoubleFormatTypes.CUOMDefault).ToString(contoursModel.MinDistInterval));
        errorMsg = errMsg;
        return false;
      }

      contoursModel.DistInterval = distInterval;

      // Save data
      m_mapManager.GetPlanMap().SetUserDefinedContours(contoursModel);

      m_mapManager.GetPlanMap().GenerateSurfaceInView();
      ((IGCMap)m_mapManager.GetPlanMap()).Redraw();

      return true;
    }
  }
}
