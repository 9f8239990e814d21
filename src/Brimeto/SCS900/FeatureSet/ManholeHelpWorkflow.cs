/*
 * Shows a read-only help screen for manhole inspection. ManholeHelpTask reads the manhole type and
 * the current measurement type from the shared workflow args, picks a matching picture and adds it
 * as the panel's only control. It takes its title from the same manhole type. ManholeHelpWorkflow
 * hosts that task as its first and last step, so the workflow is a single screen that the user
 * leaves through its Close button.
 */
using Brimeto.Notelib;
using static Brimeto.Notelib.NLMath;
using Brimeto.SCS900.DataModel;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.ProcedureCache;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Bitmaps;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Framework.ValidationRules;
using Brimeto.SCS900.Data.DataManagement;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Panel task with no input: the OK button is hidden, the keyboard is suppressed and OnAction
	/// always returns true, so leaving the panel only dismisses the picture.
	/// </summary>
	public class ManholeHelpTask : WorkflowPanelTask
	{
		protected IGCBitmapControl m_bitmapControl;
		public override NLSmartString TaskName
		{
			get
			{
				// Any value not matched below, including Cylinder_Concentric, yields the
				// concentric cylinder title. WorkflowName in ManholeHelpWorkflow repeats this same
				// mapping, so the two must be changed together.
				ManholeInspectionSettingsArgs.ManholeType type = (ManholeInspectionSettingsArgs.ManholeType)Args.GetData(ManholeInspectionSettingsArgs.ManholeTypeKey);
				switch (type)
				{
					case ManholeInspectionSettingsArgs.ManholeType.Cylinder_Eccentric:
						return SCS900Strings.Title_EccentricCylinder;
					case ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Concentric:
						return SCS900Strings.Title_ConcentricJunctionBox;
					case ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Eccentric:
						return SCS900Strings.Title_EccentricJunctionBox;
					case ManholeInspectionSettingsArgs.ManholeType.Cylinder_Concentric:
					default:
						return SCS900Strings.Title_ConcentricCylinder;
				}
			}
		}
		protected override bool ShouldShowKeyboard
		{
			get
			{
				return false;
			}
		}

		public ManholeHelpTask(IWorkflowArgs args)
			: base(args)
		{
			// Close replaces the cancel label because, with the OK button hidden on the next line,
			// cancelling is the only way out of the panel.
			SetCancelButtonText(SCS900Strings.Btn_Close);
			ShowOkButton(false);
		}

		protected override bool  OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			ManholeInspectionSettingsArgs.ManholeType manholeType = (ManholeInspectionSettingsArgs.ManholeType)Args.GetData(ManholeInspectionSettingsArgs.ManholeTypeKey);
			// The measurement type is read from a different key, owned by ManholeTaskBase. Both
			// casts unbox, so each key must hold a value of its enum type or the cast throws.
			ManholeInspectionSettingsArgs.MeasurementType measurementType = (ManholeInspectionSettingsArgs.MeasurementType)Args.GetData(ManholeTaskBase.CurrentManholeMeasurementType);

			m_bitmapControl = UIFactory.CreateBitmapControl();

			switch (manholeType)
			{
				case ManholeInspectionSettingsArgs.ManholeType.Cylinder_Eccentric:
					{
						// A measurement type other than Cover, OuterEdge or Floor sets no bitmap,
						// yet the control is still added below, so the panel then shows an empty
						// picture.
						switch (measurementType)
						{
							case ManholeInspectionSettingsArgs.MeasurementType.Cover:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.ManholeEccentricCover, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.OuterEdge:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.ManholeEccentricOuterEdge, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.Floor:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.ManholeEccentricFloor, true, "");
								break;
						}

						break;
					}
				case ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Concentric:
					{
						switch (measurementType)
						{
							case ManholeInspectionSettingsArgs.MeasurementType.Cover:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.JunctionBoxCover, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.OuterEdge:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.JunctionBoxOuterEdge, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.Floor:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.JunctionBoxFloor, true, "");
								break;
						}

						break;
					}
				// Eccentric junction boxes reuse the concentric junction box pictures; only
				// TaskName tells the two apart.
				case ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Eccentric:
					{
						switch (measurementType)
						{
							case ManholeInspectionSettingsArgs.MeasurementType.Cover:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.JunctionBoxCover, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.OuterEdge:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.JunctionBoxOuterEdge, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.Floor:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.JunctionBoxFloor, true, "");
								break;
						}

						break;
					}
				case ManholeInspectionSettingsArgs.ManholeType.Cylinder_Concentric:
				// Unrecognised manhole types fall through to here and get the concentric cylinder
				// pictures, which matches the title fallback in TaskName.
				default:
					{
						switch (measurementType)
						{
							case ManholeInspectionSettingsArgs.MeasurementType.Cover:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.ManholeConcentricCover, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.OuterEdge:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.ManholeConcentricOuterEdge, true, "");
								break;
							case ManholeInspectionSettingsArgs.MeasurementType.Floor:
								m_bitmapControl.SetBitmap(SCS900Bitmaps.ManholeConcentricFloor, true, "");
								break;
						}

						break;
					}
			}

			panel.AddControl(m_bitmapControl);

			return true;
		}

		protected override bool OnAction()
		{
			return true;
		}
	}

	/// <summary>
	/// Single-task workflow whose name follows the same manhole-type mapping as
	/// ManholeHelpTask.TaskName.
	/// </summary>
	public class ManholeHelpWorkflow : FeatureSingleTaskWorkflow
	{
		// the help task to be used for the workflow
		public ManholeHelpTask m_manholeHelpTask;

		public override NLSmartString WorkflowName
		{
			get
			{
				ManholeInspectionSettingsArgs.ManholeType type = (ManholeInspectionSettingsArgs.ManholeType)Args.GetData(ManholeInspectionSettingsArgs.ManholeTypeKey);
				switch (type)
				{
					case ManholeInspectionSettingsArgs.ManholeType.Cylinder_Eccentric:
						return SCS900Strings.Title_EccentricCylinder;
					case ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Concentric:
						return SCS900Strings.Title_ConcentricJunctionBox;

					case ManholeInspectionSettingsArgs.ManholeType.JunctionBox_Eccentric:
						return SCS900Strings.Title_EccentricJunctionBox;

					case ManholeInspectionSettingsArgs.ManholeType.Cylinder_Concentric:
					default:
						return SCS900Strings.Title_ConcentricCylinder;
				}
			}
		}

		public ManholeHelpWorkflow(IWorkflowArgs args)
			: base(args, new ManholeHelpTask(args))
		{
			m_manholeHelpTask = new ManholeHelpTask(args);

			// The stored task is registered as both the initial and the final task, so this one
			// panel is the whole workflow.
			AddInitialTask(m_manholeHelpTask);
			SetFinalTask(m_manholeHelpTask);
		}
	}
}
