/*
 * Drives a workflow panel where the user picks the instrument target (prism) type, its RMT id, its
 * track mode and, on some machine setups, excavator target heights, then applies that choice to
 * the connected instrument and the workflow args. The constructor fixes the candidate prism lists
 * and loads saved custom targets from the XML arg. OnCreatePanel builds the controls and fills the
 * type combo through LoadPrismTypes, which selects the entry whose name equals m_strTargetName.
 * Each selection change runs TargetChanged, whose ShowPrismControls hides every optional control
 * and then shows the ones the chosen type needs. OnValidateData and OnAction write the results,
 * and a nested asynchronous command polls the tracker channel to confirm the chosen id.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Framework.Utilities;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.UI;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.Driver.Instrument;
using Brimeto.SCS900.Framework;
using System.IO;

namespace Brimeto.SCS900.FeatureSet
{
	/// <summary>
	/// Workflow panel task for choosing the current target. Its state lives in the UI controls, in
	/// m_strTargetName and in the custom-target dataset, which is mirrored to the ChangeTargetXML
	/// arg.
	/// </summary>
	public class ChangeTargetTask : WorkflowPanelTask
	{
		/// <summary>
		/// Value shown in the excavator target height field when the panel is created.
		/// OnValidateData clears it to 0 after storing it in the args.
		/// </summary>
		public double m_default_Target_Height;
		/// <summary>
		/// Value shown in the excavator vertical offset field when the panel is created. It is
		/// cleared to 0 after validation, the same as the target height.
		/// </summary>
		public double m_default_Offset_Height;
		protected IGCEditableTextControl m_Target_height;
		protected IGCEditableTextControl m_offset_height;
		/// <summary>
		/// Excavator target id combo. It is created only for the machine setups tested in
		/// OnCreatePanel and stays null otherwise, which OnValidateData checks.
		/// </summary>
		protected IGCComboBoxControl m_TARGET_ID;
		protected IGCCheckBoxGroupControl m_autolockCtrl;
		/// <summary>
		/// Not assigned anywhere in this class.
		/// </summary>
		protected IGCEditableTextControl m_measurementSetsCtrl;
		protected IGCComboBoxControl m_TargetTypeCombo;
		protected IGCBitmapControl m_TargetBitmap;
		protected IGCCheckBoxGroupControl m_SupportTiltableButtonGroup;
		protected IGCStaticSpacerControl m_TargetNameEditSpacer;
		protected IGCEditableTextControl m_TargetNameEdit;
		protected IGCStaticSpacerControl m_TargetConstantEditSpacer;
		protected IGCEditableTextControl m_TargetConstantEdit;
		protected IGCButtonGroupControl m_SaveAndRemoveButtonGroup;
		protected IGCComboBoxControl m_CheckRMTConditions;
		protected IGCComboBoxControl m_RMTIDs;
		protected IGCComboBoxControl m_TrackMethods;
		protected IGCStaticSpacerControl m_CheckIDButtonSpacer;
		protected IGCButtonGroupControl m_CheckIDButtonGroup;
		protected IGCButtonGroupControl m_AddButtonGroup;

		/// <summary>
		/// In-memory copy of the user's custom targets, one row each with a name and a prism
		/// constant. It is rebuilt from the ChangeTargetXML arg in the constructor, and
		/// SaveCustomTargets writes it back after every edit.
		/// </summary>
		protected Brimeto.SCS900.Framework.Workflow.CustomTargetDataSet m_CustomTargetDataSet;
		protected IGCUIFactory m_UIFactory;
		public MeasurementSettingWorkflow m_measureupSetting;
		/// <summary>
		/// Candidate prism lists, one for each instrument family or task mode. AddSPSTargets or
		/// AddNikonTargets picks one list and then drops the types the instrument cannot handle.
		/// </summary>
		protected Framework.Position.PrismTypes[] TargetsForNikon;
		protected Framework.Position.PrismTypes[] TargetsForOrion;
		protected Framework.Position.PrismTypes[] CTCT_TargetsForOrion;
		protected Framework.Position.PrismTypes[] CTCT_MTargetsForOrion;
		protected Framework.Position.PrismTypes[] CEC_TargetType_Excavator;
		protected Framework.Position.PrismTypes[] TargetsForNonRMTIdOrions;
		protected Framework.Position.PrismTypes[] TargetsForFelix;
		/// <summary>
		/// Name of the entry to preselect. Each AddItem path compares every new combo entry's
		/// m_prismName with it, and when several entries match, the last one wins.
		/// </summary>
		protected string m_strTargetName;

		/// <summary>
		/// Mode flags passed in by the caller. They choose the initial target name, the candidate
		/// list, and which args OnAction writes.
		/// </summary>
		protected bool m_bForMC, m_bForCPIT, m_bForCPMT, m_bForCPMTT, m_bForDCPIT;

		/// <summary>
		/// The order matters here: the lists and dataset are built first, then the flag cases
		/// overwrite m_strTargetName in sequence (MC, then CPIT, then CPMT), so a later matching
		/// case replaces an earlier one.
		/// </summary>
		public ChangeTargetTask(IWorkflowArgs args, bool bForMC, bool bForCPIT, bool bForCPMT, bool bForCPMTT, bool bForDCPIT)
			: base(args)
		{
			TargetsForNikon = new[]
			{
				Framework.Position.PrismTypes.ptUnMounted,
				Framework.Position.PrismTypes.ptCustom360,
				Framework.Position.PrismTypes.ptCustomTarget,
				Framework.Position.PrismTypes.ptCustomTiltable,
				Framework.Position.PrismTypes.ptCustom360Mini,
				Framework.Position.PrismTypes.ptMini
			};

			TargetsForOrion = new[]
			{
				Framework.Position.PrismTypes.ptLeica360PrismRed,
				Framework.Position.PrismTypes.ptBrimeto360Slim,
				Framework.Position.PrismTypes.ptCTCT,
				Framework.Position.PrismTypes.ptCylindricalPrism,
				Framework.Position.PrismTypes.ptUnMounted,
				Framework.Position.PrismTypes.ptCustom360,
				Framework.Position.PrismTypes.ptCustomTarget,
				Framework.Position.PrismTypes.ptCustomTiltable,
				Framework.Position.PrismTypes.ptCustom360Mini,
				Framework.Position.PrismTypes.ptRound,
				Framework.Position.PrismTypes.ptMini,
				Framework.Position.PrismTypes.ptBrimeto360FatSmallM3,
				Framework.Position.PrismTypes.ptBrimeto360FatSmallTotal,
				Framework.Position.PrismTypes.ptAT360ResSmallM1
			};
			CTCT_TargetsForOrion = new[]
			{
				Framework.Position.PrismTypes.ptLeica360PrismRed,
				Framework.Position.PrismTypes.ptCustom360,
				Framework.Position.PrismTypes.ptBrimeto360FatSmallM3,
			};
			CTCT_MTargetsForOrion = new[]
			{
				Framework.Position.PrismTypes.ptCylindricalPrism,
				Framework.Position.PrismTypes.ptBrimeto360FatSmallTotal,
				Framework.Position.PrismTypes.ptAT360ResSmallM1,
				Framework.Position.PrismTypes.ptCTCT,
				Framework.Position.PrismTypes.ptLeica360PrismRed,
				Framework.Position.PrismTypes.ptBrimeto360FatSmallM3,
				Framework.Position.PrismTypes.ptUnMounted
			};
			CEC_TargetType_Excavator = new[]
			{
				Framework.Position.PrismTypes.ptCylindricalPrism,
				Framework.Position.PrismTypes.ptAT360ResSmallM1,
			};
			TargetsForNonRMTIdOrions = new[]
			{
				Framework.Position.PrismTypes.ptLeica360PrismRed,
				Framework.Position.PrismTypes.ptUnMounted,
				Framework.Position.PrismTypes.ptCustom360,
				Framework.Position.PrismTypes.ptCustomTarget,
				Framework.Position.PrismTypes.ptCustomTiltable,
				Framework.Position.PrismTypes.ptCustom360Mini,
				Framework.Position.PrismTypes.ptRound,
				Framework.Position.PrismTypes.ptMini
			};
			TargetsForFelix = new[]
			{
				Framework.Position.PrismTypes.ptCylindricalPrism,
				Framework.Position.PrismTypes.ptAT360ResSmallM1,
			};

			SetActionButtonText(SCS900Strings.Btn_Select);

			m_CustomTargetDataSet = new Brimeto.SCS900.Framework.Workflow.CustomTargetDataSet();
			// An empty or missing XML arg leaves the dataset with no rows, so only the built-in
			// prism types are offered.
			string xmlStr = ChangeTargetArgs.ChangeTargetXML.StringValue;
			if(string.IsNullOrEmpty(xmlStr) == false)
			{
				StringReader reader = new StringReader(xmlStr);
				m_CustomTargetDataSet.ReadXml(reader);
			}

			// Default preselection is the name saved in the args from a previous run. The flag
			// cases below may replace it.
			m_strTargetName = ChangeTargetArgs.CustomTargetName.StringValue; 
			m_bForMC = bForMC;
			m_bForCPIT = bForCPIT;
			m_bForCPMT = bForCPMT;
			m_bForCPMTT = bForCPMTT;
			m_bForDCPIT = bForDCPIT;


			if(m_bForMC)
			{
				m_strTargetName = SCS900Strings.Txt_PoleTarget;
			}
			      
			// For CPIT on a non-Nikon instrument with RMTPrecise capability, the FatSmallM3 prism
			// is preselected. Other instruments fall back to the saved name.
			if(m_bForCPIT)
			{
				if(InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.Nikon) == false
					&& InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.RMTPrecise))
				{
					ChangeTargetName prismName = new ChangeTargetName(Framework.Position.PrismTypes.ptBrimeto360FatSmallM3);
					m_strTargetName = prismName.ToString();

					// With DCPIT, the FatSmallM3 choice is applied at once, without waiting for
					// OnAction. Autolock is turned on, the name, type and constant args are
					// written, the prism mode is set to Neither, and the saved prism id is sent to
					// the instrument when it is 0 or more.
					if(m_bForDCPIT)
					{
						InstrumentsInterface.TheInstruments.SetAutolock(true);
						this.SetParamFixedTextValue(ChangeTargetArgs.CustomTargetName, prismName.m_prismName);

						this.SetIntParamValue(ChangeTargetArgs.ChangeTargetType, (int)prismName.m_prismType);
						InstrumentsInterface.TheInstruments.SetCurrentPrismType(prismName.m_prismType);
						InstrumentsInterface.TheInstruments.SetCurrentPrismMode(InstrumentsInterface.PrismModes.Neither);
						// The mode arg is skipped when MC is also set, the same as in OnAction.
						if(!m_bForMC)
						{
							this.SetIntParamValue(ChangeTargetArgs.ChangeTargetPrismMode, 
								(int)InstrumentsInterface.PrismModes.Neither);
						}
						if (ChangeTargetArgs.ChangeTargetPrismID.IntValue >= 0)
						{
							InstrumentsInterface.TheInstruments.SetTargetId(
								ChangeTargetArgs.ChangeTargetPrismID.IntValue, 
								InstrumentsInterface.TheInstruments.GetCurrentPrismMode());
						}
						this.SetDoubleParamValue(ChangeTargetArgs.ChangeTargetConstant, prismName.m_prismConstant);
						InstrumentsInterface.TheInstruments.SetATSMeasureAndUpdateRate();
					}
				}
				else
				{
					m_strTargetName = ChangeTargetArgs.CustomTargetName.StringValue; 
				}
			}
			// For CPMT, Nikon instruments and instruments without RMTPrecise keep the saved name
			// and leave the constructor here. Otherwise CPMTT selects the cylindrical prism and
			// plain CPMT selects FatSmallTotal.
			if(m_bForCPMT)
			{
				if(InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.Nikon) || !InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.RMTPrecise))
				{
					m_strTargetName = ChangeTargetArgs.CustomTargetName.StringValue; 
					return ;
				}
				if(m_bForCPMTT)
				{
					ChangeTargetName prismName = new ChangeTargetName(Framework.Position.PrismTypes.ptCylindricalPrism);
					m_strTargetName = prismName.ToString();				
				}
				else
				{
					ChangeTargetName prismName = new ChangeTargetName(Framework.Position.PrismTypes.ptBrimeto360FatSmallTotal);
					m_strTargetName = prismName.ToString();				
				}
			}

		}

		public override Brimeto.Notelib.NLSmartString TaskName
		{
			get
			{
				return SCS900Strings.Task_SelectInstrumentTarget;
			}
		}

		/// <summary>
		/// Renames the selected custom target and changes its prism constant. The combo is then
		/// reloaded and the renamed entry is reselected through m_strTargetName.
		/// </summary>
		protected void ClickSaveTargetButton()
		{
			ChangeTargetName prismType = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			if (prismType == null)
			{
				return;
			}
			string targetName = m_TargetNameEdit.ValueText.ToString();
			if (string.IsNullOrEmpty(targetName))
			{
				ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
				return;
			}
			// The duplicate check runs only when the name has changed, so saving a new constant
			// under the same name is allowed. It compares against every combo entry, built-in
			// names included.
			if (targetName != prismType.m_prismName)
			{
                if (m_TargetTypeCombo.Items.Select(e => e as ChangeTargetName).ToList().Exists(t => t.m_prismName == targetName))
				{
					m_UIFactory.ShowErrorMessage(SCS900Strings.Err_TargetAlreadyExists);
					return;
				}
			}
			string val = m_TargetConstantEdit.ValueText.ToString();
			// The constant is parsed with the small-rotation-angle formatter. Text that cannot be
			// parsed gives the missing-value marker, which is rejected below like empty text.
			double prismConstant = Framework.Converter.Formatters.Instance.GetDoubleFormatter(Framework.Converter.DoubleFormatTypes.RotationSmallAngles).FromString(val);
			if (string.IsNullOrEmpty(val) || NLConstants.IsMissingValue(prismConstant))
			{
				ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
				return;
			}
			// The dataset row is found by the entry's current (old) name, before the new name is
			// written into it.
			Brimeto.SCS900.Framework.Workflow.CustomTargetDataSet.CustomTargetTableRow targetTypeRow = m_CustomTargetDataSet.CustomTargetTable.First(e => e.Name == prismType.m_prismName);
			targetTypeRow.Name = targetName;
			targetTypeRow.PrismConstant = prismConstant;
			SaveCustomTargets();
			m_strTargetName = targetName;
			LoadPrismTypes();
		}

		/// <summary>
		/// Deletes the selected custom target and selects the entry just above it. For example,
		/// selected index 5 becomes 4 after the reload, and index 0 stays at 0 through the Math.Max
		/// clamp.
		/// </summary>
		protected void ClickRemoveTargetButton()
		{
			ChangeTargetName prismType = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			if (prismType == null)
			{
				return;
			}
			int targetIndex = Math.Max(0, m_TargetTypeCombo.SelectedIndex - 1);
			m_CustomTargetDataSet.CustomTargetTable.RemoveCustomTargetTableRow(m_CustomTargetDataSet.CustomTargetTable.First(e => e.Name == prismType.m_prismName));
			SaveCustomTargets();
			// m_strTargetName is pointed at the built-in custom-target entry's name, so
			// LoadPrismTypes has a valid preselection. The explicit SelectedIndex assignment below
			// then overrides it.
			m_strTargetName = InstrumentsInterface.TheInstruments.GetPrismName(Framework.Position.PrismTypes.ptCustomTarget).ToString();
			LoadPrismTypes();
			m_TargetTypeCombo.SelectedIndex = targetIndex;
			TargetChanged();
		}
		/// <summary>
		/// Writes the whole dataset to XML without a schema and stores it in the ChangeTargetXML
		/// arg. This is the same arg the constructor reads back on the next run.
		/// </summary>
		protected void SaveCustomTargets()
		{
			string xmlString;
			using (StringWriter sw = new StringWriter())
			{
				m_CustomTargetDataSet.WriteXml(sw, XmlWriteMode.IgnoreSchema);
				xmlString = sw.ToString();
			}
			SetParamFixedTextValue(ChangeTargetArgs.ChangeTargetXML, xmlString);
		}

		/// <summary>
		/// Validates the name and constant fields and adds them as a new custom target, then
		/// reloads the combo with the new entry selected and refreshes the controls. It returns
		/// false after showing an error, which lets OnAction stop.
		/// </summary>
		protected bool ClickAddTargetButton()
		{
			string val = m_TargetConstantEdit.ValueText.ToString();
			string targetName = m_TargetNameEdit.ValueText.ToString();
			double prismConstant = Framework.Converter.Formatters.Instance.GetDoubleFormatter(Framework.Converter.DoubleFormatTypes.RotationSmallAngles).FromString(val);
			if (string.IsNullOrEmpty(targetName) || string.IsNullOrEmpty(val) || prismConstant == NLConstants.MissingValue)
			{
				ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
				return false;
			}
            // A name that matches any combo entry, built-in or custom, is refused, so every combo
            // name stays unique. The Save and Remove paths rely on this when they look up rows by
            // name.
            if (m_TargetTypeCombo.Items.Select(e=>e as ChangeTargetName).ToList().Exists(t=>t.m_prismName == targetName))
			{
				ShowErrorMessage(SCS900Strings.Err_TargetAlreadyExists);
				return false;
			}

			m_CustomTargetDataSet.CustomTargetTable.AddCustomTargetTableRow(targetName, prismConstant);
			SaveCustomTargets();
			m_strTargetName = targetName;
			LoadPrismTypes();
			TargetChanged();
			return true;
		}

		/// <summary>
		/// Runs the target-id check command to completion. The command reads the selected id and
		/// prism type from this task's controls.
		/// </summary>
		protected void ClickCheckID()
		{
			CheckTargetIdCommand checkTargetIdCommand = new CheckTargetIdCommand(this);
			RunCommandUntilFinish(checkTargetIdCommand);
		}

		/// <summary>
		/// Opens the measure-up setting workflow and passes it the currently selected RMT id as the
		/// setting value.
		/// </summary>
		protected void ClickSetTargetID()
		{
			IWorkflow workflow = WorkflowManager.Instance.CreateWorkflow(WORKFLOW_TYPE.CHANGE_MEASUREUP_SETTING);
			workflow.Args.SetData(MeasureupSettings.SettingValue, m_RMTIDs.SelectedItem);
			ExecuteWorkflow(workflow);
		}
		/// <summary>
		/// Clears and refills the target type combo. Nikon instruments get their fixed list, and
		/// all others get the capability-filtered list; custom targets are appended in both cases.
		/// </summary>
		public void LoadPrismTypes()
		{
			IGCComboBoxControl targetTypeCombo = m_TargetTypeCombo;
			targetTypeCombo.RemoveAll();
			if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.Nikon))
			{
				this.AddNikonTargets();
				return;
			}
			this.AddSPSTargets();
		}
		protected void AddSPSTargets()
		{
			// The starting list is the Felix list in MC mode; otherwise it is the Orion list when
			// the instrument has RMTPrecise capability, or the non-RMT-id list when it does not.
			Framework.Position.PrismTypes[] prismTypes = ((!m_bForMC) ? ((InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.RMTPrecise)) ? TargetsForOrion : TargetsForNonRMTIdOrions) : TargetsForFelix);
			// Outside MC mode, CPIT replaces the list with the CTCT list and CPMT with the CTCT_M
			// list. CPIT is checked first, so it wins when both flags are set.
			if (!m_bForMC)
			{
				if (m_bForCPIT)
				{
					prismTypes = CTCT_TargetsForOrion;
				}
				else if(m_bForCPMT)
				{
					prismTypes = CTCT_MTargetsForOrion;
				}
			}
			for (int j = 0; j < prismTypes.Length; ++j)
			{
				Framework.Position.PrismTypes prismType = prismTypes[j];
				// The cylindrical prism is offered only when the instrument reports both
				// MachineTargets and ExtendedTargetIds capability.
				if (prismType == Framework.Position.PrismTypes.ptCylindricalPrism
					&& (InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.MachineTargets) == false
						|| InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.ExtendedTargetIds) == false))
				{
					continue;
				}
				// The 360 prisms (Slim, FatSmallM3 and FatSmallTotal) need Supports360Prisms
				// capability.
				if ((prismType == Framework.Position.PrismTypes.ptBrimeto360Slim
						|| prismType == Framework.Position.PrismTypes.ptBrimeto360FatSmallM3
						|| prismType == Framework.Position.PrismTypes.ptBrimeto360FatSmallTotal)
					&& InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.Supports360Prisms) == false)
				{
					continue;
				}
				// The CTCT entry needs MultiTrack capability.
				if (prismType == Framework.Position.PrismTypes.ptCTCT && InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.MultiTrack) == false)
				{
					continue;
				}
				AddTargetToCombo(prismType);
			}
			AddCustomTargetsToCombo();
		}

		/// <summary>
		/// Appends one entry for each dataset row, in table order, carrying its stored constant. An
		/// entry whose name equals m_strTargetName becomes the selection.
		/// </summary>
		protected void AddCustomTargetsToCombo()
		{
			foreach (Brimeto.SCS900.Framework.Workflow.CustomTargetDataSet.CustomTargetTableRow ctrow in m_CustomTargetDataSet.CustomTargetTable)
			{
				string targetName = ctrow.Name;
				ChangeTargetName ctName = new ChangeTargetName(targetName, ctrow.PrismConstant);
				m_TargetTypeCombo.AddItem(ctName);
				if (ctName.m_prismName == m_strTargetName)
				{
					m_TargetTypeCombo.SelectedItem = ctName;
				}
			}
		}

		/// <summary>
		/// Adds one built-in prism type to the combo and selects it when its display name equals
		/// m_strTargetName.
		/// </summary>
		protected void AddTargetToCombo(Framework.Position.PrismTypes prismType)
		{
			ChangeTargetName ctName = new ChangeTargetName(prismType);
			int index = m_TargetTypeCombo.AddItem(ctName);
			if (ctName.m_prismName == m_strTargetName)
			{
				m_TargetTypeCombo.SelectedItem = ctName;
			}
		}
		/// <summary>
		/// Nikon instruments get every type in their list, with no capability filtering, followed
		/// by the custom targets.
		/// </summary>
		protected void AddNikonTargets()
		{
			Framework.Position.PrismTypes[] prismTypes = TargetsForNikon;
			int index = 0;
			
			while (index < prismTypes.Length)
			{
				Framework.Position.PrismTypes prismType = prismTypes[index];
				AddTargetToCombo(prismType);
				++index;
			}
			AddCustomTargetsToCombo();
		}
		
		/// <summary>
		/// Returns false and shows an error when the firmware on a real AT360-capable instrument is
		/// older than the minimum for its model group. Emulators, instruments without that
		/// capability, and empty version strings all pass.
		/// </summary>
		protected bool DoAT360FirmwareVersionCheck()
		{
			if (InstrumentsInterface.TheInstruments.ConnectedToEmulator == false && InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.AT360Measurement) == true)
			{
				string strVer = InstrumentsInterface.TheInstruments.GetFirmwareVersion();				
				string strMinVer = "";
				InstrumentsInterface.InstrumentModelGroups modelGroup = InstrumentsInterface.TheInstruments.GetInstrumentModelGroup();
				// TS60, TS50 and MS60 model groups share one minimum version string, and every
				// other group uses the other one.
				switch (modelGroup)
				{
					case InstrumentsInterface.InstrumentModelGroups.Ts60:
					case InstrumentsInterface.InstrumentModelGroups.Ts50:
					case InstrumentsInterface.InstrumentModelGroups.Ms60:
						strMinVer = SCS900Strings.TS60MinVersionStr;
						break;
					default:
						strMinVer = SCS900Strings.BourbonMinVersionStr;
						break;
				}
				if (strMinVer.Length > 0 && strVer.Length > 0)
				{
					// The first character of each string is dropped before both are parsed as
					// versions.
					strMinVer = strMinVer.Substring(1);
					strVer = strVer.Substring(1);

					{
						VersionCompare verComp = VersionedComponentItem.CompareVersions(VersionedComponentItem.VersionFromString(strVer),
								VersionedComponentItem.VersionFromString(strMinVer));
						bool cond;
						{
							bool cond2;
							// cond ends up true exactly when the firmware compares as less than
							// the minimum. Equal or greater versions pass.
							cond2 = verComp != VersionCompare.VersionLessThan;
							cond = !cond2;
						}
						if (cond)
						{
							var ErrMsg = SCS900Strings.Msg_VerNotSupportTargetAT360Format(NLSmartString.FromFixedText(strVer), NLSmartString.FromFixedText(strMinVer));
							ShowErrorMessage(ErrMsg);
							return false;
						}
					}
				}
			}
			return true;
		}

		/// <summary>
		/// Rebuilds the optional controls for the current selection. It first hides all of them,
		/// then shows only what the selected type needs. Later steps can override earlier ones, so
		/// the per-type display methods at the end have the last word.
		/// </summary>
		protected void ShowPrismControls()
		{
			m_TargetNameEditSpacer.VisibleInLayout = false;
			m_TargetNameEdit.VisibleInLayout = false;
			m_TargetConstantEditSpacer.VisibleInLayout = false;
			m_TargetConstantEdit.VisibleInLayout = false;
			m_SaveAndRemoveButtonGroup.VisibleInLayout = false;
			m_TargetBitmap.VisibleInLayout = false;
			m_AddButtonGroup.VisibleInLayout = false;
			m_SupportTiltableButtonGroup.VisibleInLayout = false;

            m_CheckRMTConditions.VisibleInLayout = false;
            m_TrackMethods.VisibleInLayout = false;
            m_CheckIDButtonSpacer.VisibleInLayout = false;
            m_CheckIDButtonGroup.VisibleInLayout = false;
            m_RMTIDs.VisibleInLayout = false;

            ChangeTargetName prismType = m_TargetTypeCombo.SelectedItem as ChangeTargetName;

			if (prismType == null)
			{
				return;
			}
            // The picture depends on both the prism type and the tilt-holder checkbox.
            // TiltableChanged redraws it when only the checkbox changes.
            m_TargetBitmap.SetBitmap(m_UIFactory.GetTargetImage(prismType.m_prismType, m_SupportTiltableButtonGroup.IsChecked(0)), true, null);
            m_TargetBitmap.VisibleInLayout = true;

            List<int> ids = new List<int>();
            // The id list is rebuilt from scratch each time. The entry equal to the
            // ChangeTargetPrismID arg is reselected, so the user's earlier choice survives a type
            // change when that id is still offered.
            InstrumentsInterface.TheInstruments.GetAvailablePrismIds(prismType.m_prismType, ids);
            m_RMTIDs.RemoveAll();

            // For the cylindrical prism the ids are listed with their two halves swapped. With the
            // 16 ids 1 to 16, j = 0..7 take ids[8..15] (9 to 16) and j = 8..15 take ids[0..7], so
            // the list reads 9..16 and then 1..8.
            if (prismType.m_prismType == Framework.Position.PrismTypes.ptCylindricalPrism)
            {
                bool b = false;
                for (int j = 0; j < ids.Count; j++)
                {
                    int currentId;

                    if (j < ids.Count / 2)
                    {
                        currentId = ids[j + 8];
                    }
                    else
                    {
                        currentId = ids[j - 8];
                    }

                    int addedItemPos = m_RMTIDs.AddItem(NLSmartString.From(currentId));
                    if (currentId == ChangeTargetArgs.ChangeTargetPrismID.IntValue)
                    {
                        b = true;
                        m_RMTIDs.SelectedIndex = addedItemPos;
                    }
                }
                if (!b)
                {
                    m_RMTIDs.SelectedIndex = 0;
                }
            }
            else if(prismType.m_prismType == Framework.Position.PrismTypes.ptAT360ResSmallM1)
            {
                bool b = false;
                for (int j = 0; j < ids.Count; j++)
                {
                    int addedItemPos = m_RMTIDs.AddItem(NLSmartString.From(ids[j]));
                    if (ids[j] == ChangeTargetArgs.ChangeTargetPrismID.IntValue)
                    {
                        b = true;
                        m_RMTIDs.SelectedIndex = addedItemPos;
                    }
                }
                if (!b)
                {
                    m_RMTIDs.SelectedIndex = 0;
                }
            }
            else
            {
                bool b = false;
                foreach (int id in ids)
                {
                    int addedItemPos = m_RMTIDs.AddItem(NLSmartString.From(id));
                    if (id == ChangeTargetArgs.ChangeTargetPrismID.IntValue)
                    {
                        b = true;
                        m_RMTIDs.SelectedIndex = addedItemPos;
                    }
                }
                // Here the first id is selected by default only when the list is not empty.
                if (!b && ids.Count > 0)
                {
                    m_RMTIDs.SelectedIndex = 0;
                }
            }



            // The id list is hidden in CPMT mode even when ids exist.
            if (ids.Count > 0 && m_bForCPMT == false)
			{
				m_RMTIDs.VisibleInLayout = true;
			}
            else
            {
                m_RMTIDs.VisibleInLayout = false;
            }

            // Check ID is offered for any prism type the instrument reports as carrying an id.
            // MT900AndAT360ModeDisplay and TrackModeDisplay below may hide it again.
            if(InstrumentsInterface.TheInstruments.IsPrismWithID(prismType.m_prismType))
            {
                m_CheckIDButtonSpacer.VisibleInLayout = true;
                m_CheckIDButtonGroup.VisibleInLayout = true;
            }

            if (InstrumentsInterface.TheInstruments.SupportsTiltableHolder(prismType.m_prismType))
            {
                m_SupportTiltableButtonGroup.VisibleInLayout = true;
            }
		    // Types with no case here keep only the controls set above.
		    switch (prismType.m_prismType)
		    {
		        case Framework.Position.PrismTypes.ptCustomTarget:
		        case Framework.Position.PrismTypes.ptCustom:
		            CustomTypeDisplay(prismType);
		            break;
		        case Framework.Position.PrismTypes.ptCylindricalPrism:
                case Framework.Position.PrismTypes.ptAT360ResSmallM1:		        
		            MT900AndAT360ModeDisplay(prismType);
		            break;
		        case Framework.Position.PrismTypes.ptBrimeto360Slim:
		        case Framework.Position.PrismTypes.ptCTCT:
		            TrackModeDisplay(prismType);
		            break;
		    }
		}

		/// <summary>
		/// For the cylindrical and AT360 prisms, Check ID is shown only in CPMT mode, which
		/// overrides the IsPrismWithID result above.
		/// </summary>
		protected void MT900AndAT360ModeDisplay(ChangeTargetName target)
		{
		    if (m_bForCPMT == true)
		    {
		        m_CheckIDButtonSpacer.VisibleInLayout = true;
		        m_CheckIDButtonGroup.VisibleInLayout = true;
		    }
		    else
		    {
		        m_CheckIDButtonSpacer.VisibleInLayout = false;
		        m_CheckIDButtonGroup.VisibleInLayout = false;
		    }
		}

		/// <summary>
		/// The new-custom-target entry shows empty name and constant fields with Add. An existing
		/// custom target shows its stored name and constant with Save and Remove.
		/// </summary>
		protected void CustomTypeDisplay(ChangeTargetName target)
		{
			switch (target.m_prismType)
			{
				case Framework.Position.PrismTypes.ptCustomTarget:
					m_TargetNameEditSpacer.VisibleInLayout = true;
					m_TargetNameEdit.VisibleInLayout = true;
					m_TargetConstantEditSpacer.VisibleInLayout = true;
					m_TargetConstantEdit.VisibleInLayout = true;
					m_AddButtonGroup.VisibleInLayout = true;
					m_TargetNameEdit.ValueText = NLSmartString.Empty;
					m_TargetConstantEdit.ValueText = NLSmartString.Empty;
					break;
				case Framework.Position.PrismTypes.ptCustom:
					m_TargetNameEditSpacer.VisibleInLayout = true;
					m_TargetNameEdit.VisibleInLayout = true;
					m_TargetConstantEditSpacer.VisibleInLayout = true;
					m_TargetConstantEdit.VisibleInLayout = true;
					m_SaveAndRemoveButtonGroup.VisibleInLayout = true;
					m_TargetNameEdit.ValueText = NLSmartString.FromFixedText(target.m_prismName);
					m_TargetConstantEdit.ValueText = NLSmartString.From(target.m_prismConstant);
					break;
			}
		}

	    /// <summary>
	    /// Fills the mode combos only while they are empty, so a later call keeps the user's
	    /// current choice. The instrument's current prism mode is turned into an index that matches
	    /// the mapping in OnAction.
	    /// </summary>
	    protected void TrackModeDisplay(ChangeTargetName target)
	    {
	        InstrumentsInterface.PrismModes prismMode = InstrumentsInterface.TheInstruments.GetCurrentPrismMode();
	        switch (target.m_prismType)
	        {
	            case Framework.Position.PrismTypes.ptBrimeto360Slim:
	                {
	                    m_CheckRMTConditions.VisibleInLayout = true;
	                    if (m_CheckRMTConditions.Items.Count() == 0)
	                    {
	                        m_CheckRMTConditions.AddItem(SCS900Strings.Item_TrackMode_Searching);
	                        m_CheckRMTConditions.AddItem(SCS900Strings.Item_TrackMode_SearchingMeasuring);                            

	                        // AllTimes is added only when the instrument supports track modes.
	                        // Without it, a current AllTimes mode is shown as SearchingMeasuring,
	                        // so the index stays within the two entries.
	                        if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.SupportTrackModes))
	                        {
	                            m_CheckRMTConditions.AddItem(SCS900Strings.Item_TrackMode_AllTimes);
	                        }
	                        else
	                        {
	                            if (prismMode == InstrumentsInterface.PrismModes.AllTimes)
	                                prismMode = InstrumentsInterface.PrismModes.SearchingMeasuring;
	                        }
	                        if (prismMode == InstrumentsInterface.PrismModes.Searching)
	                            m_CheckRMTConditions.SelectedIndex = 0;
	                        else if (prismMode == InstrumentsInterface.PrismModes.SearchingMeasuring)
	                            m_CheckRMTConditions.SelectedIndex = 1;
	                        else if (prismMode == InstrumentsInterface.PrismModes.AllTimes)                        
	                            m_CheckRMTConditions.SelectedIndex = 2;                                                        
	                        else
	                            m_CheckRMTConditions.SelectedIndex = 0;                                                        
	                    }
	                    break;
	                }
	            case Framework.Position.PrismTypes.ptCTCT:
	                {
	                    m_TrackMethods.VisibleInLayout = true;
                        if (m_TrackMethods.Items.Count() == 0)
	                    {
	                        m_TrackMethods.RemoveAll();
	                        m_TrackMethods.AddItem(NLSmartString.FromFixedText(SCS900Strings.Item_TrackMethod_Auto));
	                        m_TrackMethods.AddItem(NLSmartString.FromFixedText(SCS900Strings.Item_TrackMethod_NoLock));

                            // Without 360-prism support the method combo is disabled and the mode
                            // is forced to Neither, which selects index 1 (No Lock) below.
                            if (!InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.Supports360Prisms))
	                        {
	                            m_TrackMethods.Enabled = false;
	                            prismMode = InstrumentsInterface.PrismModes.Neither;
	                        }

	                        if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.SupportManualTracking))
	                        {
	                            m_TrackMethods.AddItem(NLSmartString.FromFixedText(SCS900Strings.Item_TrackMethod_Manual));
	                        }
	                        else
	                        {
	                            // Without manual tracking there is no third entry, so AllTimes or
	                            // ManualMode falls back to LostLock_DelayAlarmOff, which is index
	                            // 0 (Auto).
	                            if (prismMode == InstrumentsInterface.PrismModes.AllTimes || prismMode == InstrumentsInterface.PrismModes.ManualMode)
	                            {
	                                prismMode = InstrumentsInterface.PrismModes.LostLock_DelayAlarmOff;
	                            }
	                        }
	                        if (prismMode == InstrumentsInterface.PrismModes.LostLock_DelayAlarmOff)
	                            m_TrackMethods.SelectedIndex = 0;
	                        else if (prismMode == InstrumentsInterface.PrismModes.ManualMode)
	                            m_TrackMethods.SelectedIndex = 2;
	                        else
	                        {
	                            // Every remaining mode maps to No Lock. This hides the id list and
	                            // Check ID, as TrackMethodChanged does for index 1.
	                            m_TrackMethods.SelectedIndex = 1;
	                            m_RMTIDs.VisibleInLayout = false;
	                            m_CheckIDButtonSpacer.VisibleInLayout = false;
	                            m_CheckIDButtonGroup.VisibleInLayout = false;
	                        }
	                    }
	                    else if (m_TrackMethods.SelectedIndex == 1)
	                    {
	                        m_RMTIDs.VisibleInLayout = false;
	                        m_CheckIDButtonSpacer.VisibleInLayout = false;
	                        m_CheckIDButtonGroup.VisibleInLayout = false;
                        }
	                    else
	                    {
	                        m_RMTIDs.VisibleInLayout = true;
	                        m_CheckIDButtonSpacer.VisibleInLayout = true;
	                        m_CheckIDButtonGroup.VisibleInLayout = true;
	                    }
	                    break;
	                }
	            default:
	                break;
	        }
	    }

		/// <summary>
		/// Runs on every type change. It rebuilds the controls and, for the AT360 prism, warns
		/// about old firmware right away. The result is ignored here, and OnValidateData repeats
		/// the check to block the selection.
		/// </summary>
		protected void TargetChanged()
		{
			ShowPrismControls();
			RefreshPanelDisplay();
			ChangeTargetName selectedItem = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			if (selectedItem.m_prismType == Framework.Position.PrismTypes.ptAT360ResSmallM1)
			{
				DoAT360FirmwareVersionCheck();
			}
		}

		/// <summary>
		/// Keeps the ChangeTargetPrismID arg equal to the chosen id. The list items are made from
		/// ints, so their text parses back to the same number.
		/// </summary>
		protected void TargetIDChanged()
		{
			if (m_RMTIDs.SelectedItem != null)
			{
				SetIntParamValue(ChangeTargetArgs.ChangeTargetPrismID, int.Parse(m_RMTIDs.SelectedItem.ToString()));
			}
		}
		/// <summary>
		/// Only CTCT reacts here. No Lock (index 1) hides the id list and Check ID. Other methods
		/// show Check ID, and the id list is hidden only for Auto (index 0) when the Machine
		/// setting is 2 or 3.
		/// </summary>
		protected void TrackMethodChanged()
		{
			ChangeTargetName target = m_TargetTypeCombo.SelectedItem as ChangeTargetName;

			if(target == null)
			{
				return;
			}
			
            switch (target.m_prismType)
			{
                case Framework.Position.PrismTypes.ptCTCT:
                    {
                        int index = m_TrackMethods.SelectedIndex;
                        if (index == 1)
                        {
                            m_RMTIDs.VisibleInLayout = false;
                            m_CheckIDButtonSpacer.VisibleInLayout = false;
                            m_CheckIDButtonGroup.VisibleInLayout = false;
                        }
                        else
                        {
                            if (m_TrackMethods.SelectedIndex == 0 && (MeasureupSettings.Machine.IntValue == 2 || MeasureupSettings.Machine.IntValue == 3))
                            {
                                m_RMTIDs.VisibleInLayout = false;
                            }
                            else
                            {
                                m_RMTIDs.VisibleInLayout = true;
                            }
                            m_CheckIDButtonSpacer.VisibleInLayout = true;
                            m_CheckIDButtonGroup.VisibleInLayout = true;
                        }
                        break;
                    }
                default:
                    break;
			}
            RefreshPanelDisplay();
		}

		/// <summary>
		/// Redraws only the target picture when the tilt-holder checkbox changes, leaving the rest
		/// of the panel as it is.
		/// </summary>
		protected void TiltableChanged()
		{
			ChangeTargetName ctName = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			if(ctName != null)
			{
				m_TargetBitmap.SetBitmap(m_UIFactory.GetTargetImage(ctName.m_prismType, m_SupportTiltableButtonGroup.IsChecked(0)), true, null);
			}
		}
		
		/// <summary>
		/// Creates all controls in layout order and fills the type combo. It returns true so the
		/// panel is shown.
		/// </summary>
		protected override bool OnCreatePanel(IGCExpandablePanel panel, IGCUIFactory UIFactory)
		{
			Framework.Converter.IDoubleFormatter formatter;

			ChangeTargetArgs changeTargetArgs = (Args as ChangeTargetArgs);

			if (changeTargetArgs != null)
			{
				// When the args do not allow cancel, the Cancel button is hidden.
				if (!((ChangeTargetArgs)Args).AllowCancel)
				{
					bool cancelVisible = false;

					ShowCancelButton(cancelVisible);
				}
			}

			m_UIFactory = UIFactory;
			m_TargetTypeCombo = UIFactory.CreateComboBoxControl();
			m_TargetTypeCombo.WidthType = UIControlWidthType.MaximumTextInList;
			m_TargetTypeCombo.LabelText = SCS900Strings.Lbl_TargetType;
			panel.AddControl(m_TargetTypeCombo);
			// The combo is filled before the other controls exist. Its change handler is attached
			// only near the end of this method, so a selection made while loading cannot reach
			// ShowPrismControls while those controls are still null.
			LoadPrismTypes();
			m_TargetBitmap = UIFactory.CreateTargetBitmapControl();
			m_TargetBitmap.AutoWidth = 42;
			panel.AddControl(m_TargetBitmap);
			m_SupportTiltableButtonGroup = UIFactory.CreateCheckBoxGroupControl();
			// Toggling the tilt holder only swaps the target image; see TiltableChanged.
			m_SupportTiltableButtonGroup.ItemClick += delegate(int buttonIndex) { TiltableChanged(); };
			m_SupportTiltableButtonGroup.AutoWidth = 58;
			m_SupportTiltableButtonGroup.AddCheckBox(SCS900Strings.Item_UsingTiltHolder);
			panel.AddControl(m_SupportTiltableButtonGroup);
			m_TargetNameEditSpacer = UIFactory.CreateStaticSpacerControl();
			m_TargetNameEditSpacer.AutoWidth = 5;
			panel.AddControl(m_TargetNameEditSpacer);
			m_TargetNameEdit = UIFactory.CreateEditableTextControl(true);
			m_TargetNameEdit.ValueWidthType = UIControlWidthType.StandardText;
			m_TargetNameEdit.AutoWidth = 52;
			m_TargetNameEdit.LabelText = SCS900Strings.Lbl_TargetName;
			panel.AddControl(m_TargetNameEdit);
			m_TargetConstantEditSpacer = UIFactory.CreateStaticSpacerControl();
			m_TargetConstantEditSpacer.AutoWidth = 5;
			panel.AddControl(m_TargetConstantEditSpacer);
			m_TargetConstantEdit = UIFactory.CreateEditableTextControl(true);
			m_TargetConstantEdit.ValueWidthType = UIControlWidthType.StandardText;
			m_TargetConstantEdit.AutoWidth = 52;
			m_TargetConstantEdit.LabelText = SCS900Strings.Lbl_TargetConstant;
			panel.AddControl(m_TargetConstantEdit);
			m_SaveAndRemoveButtonGroup = UIFactory.CreateButtonGroupControl();
			m_SaveAndRemoveButtonGroup.AutoWidth = 58;
			m_SaveAndRemoveButtonGroup.AddButton(SCS900Strings.Btn_Save, delegate(object sender, EventArgs e) { ClickSaveTargetButton(); });
			m_SaveAndRemoveButtonGroup.AddButton(SCS900Strings.Btn_Remove, delegate(object sender, EventArgs e) { ClickRemoveTargetButton(); });
			panel.AddControl(m_SaveAndRemoveButtonGroup);
			m_CheckRMTConditions = UIFactory.CreateComboBoxControl();
			m_CheckRMTConditions.AutoWidth = 58;
			m_CheckRMTConditions.WidthType = UIControlWidthType.MaximumTextInList;
			m_CheckRMTConditions.LabelText = SCS900Strings.Lbl_CheckRMTIDWhen;
			panel.AddControl(m_CheckRMTConditions);
			m_TrackMethods = UIFactory.CreateComboBoxControl();
			m_TrackMethods.OnSelectedItemChanged += delegate(object sender, EventArgs e) { TrackMethodChanged(); };
			m_TrackMethods.AutoWidth = 58;
			m_TrackMethods.LabelText = SCS900Strings.Lbl_TsTargetTrackingMethod;
			m_TrackMethods.WidthType = UIControlWidthType.LongEntry;
			panel.AddControl(m_TrackMethods);
			m_RMTIDs = UIFactory.CreateComboBoxControl();
			m_RMTIDs.AutoWidth = 58;
			m_RMTIDs.WidthType = UIControlWidthType.LongEntry;
			m_RMTIDs.LabelText = SCS900Strings.Lbl_RMTId;
			m_RMTIDs.OnSelectedItemChanged += delegate(object sender, EventArgs e) { TargetIDChanged(); };
			panel.AddControl(m_RMTIDs);
			m_CheckIDButtonSpacer = UIFactory.CreateStaticSpacerControl();
			m_CheckIDButtonSpacer.AutoWidth = 17;
			panel.AddControl(m_CheckIDButtonSpacer);
			m_CheckIDButtonGroup = UIFactory.CreateButtonGroupControl();
			m_CheckIDButtonGroup.AutoWidth = 50;
			m_CheckIDButtonGroup.AddButton(SCS900Strings.Btn_CheckId, delegate(object sender, EventArgs e) { ClickCheckID(); });
			panel.AddControl(m_CheckIDButtonGroup);
			m_AddButtonGroup = UIFactory.CreateButtonGroupControl();
			m_AddButtonGroup.AutoWidth = 40;
			m_AddButtonGroup.AddButton(SCS900Strings.Btn_Add, delegate(object sender, EventArgs e) { ClickAddTargetButton(); });
			panel.AddControl(m_AddButtonGroup);
			// From here on, every type change runs TargetChanged. The explicit ShowPrismControls
			// call that follows sets the initial visibility for the preselected type.
			m_TargetTypeCombo.OnSelectedItemChanged += delegate(object sender, EventArgs e) { TargetChanged(); };
			ShowPrismControls();

			// The extra excavator fields appear only for Machine 2 or 4, or when
			// Curb_n_Gutter_Counter_ID is 1. OnValidateData uses the same test before it reads
			// them.
			if (MeasureupSettings.Machine.IntValue == 2 || MeasureupSettings.Curb_n_Gutter_Counter_ID.IntValue == 1 || MeasureupSettings.Machine.IntValue == 4)
			{
				formatter = Framework.Converter.Formatters.Instance.GetDoubleFormatter(Framework.Converter.DoubleFormatTypes.SignedNoThousandSep_5Decimals);
				m_UIFactory = UIFactory;
				m_Target_height = UIFactory.CreateEditableTextControl(true);
				m_Target_height.ValueWidthType = UIControlWidthType.StandardDouble;

				m_Target_height.LabelText = SCS900Strings.Lbl_Vertical_Target_Height;

				// The fields start from the public default fields, shown with the signed
				// five-decimal formatter.
				m_Target_height.ValueText = formatter.ToString(this.m_default_Target_Height, true, true);

				panel.AddControl(m_Target_height);
				m_UIFactory = UIFactory;

				m_offset_height = UIFactory.CreateEditableTextControl(true);
				m_offset_height.ValueWidthType = UIControlWidthType.StandardDouble;

				m_offset_height.LabelText = SCS900Strings.Lbl_Vertical_Height_Offset;

				m_offset_height.ValueText = formatter.ToString(m_default_Offset_Height, true, true);

				panel.AddControl(m_offset_height);
				m_UIFactory = UIFactory;
				m_TARGET_ID = UIFactory.CreateComboBoxControl();

				m_TARGET_ID.LabelText = SCS900Strings.Lbl_Excavator_Target_Id;

				// Item i sits at index i-1, so OnValidateData stores SelectedIndex + 1 as the id
				// shown.
				for (int i = 1; i <= 16; i++)
				{
					m_TARGET_ID.AddItem(NLSmartString.From(i));
				}

				// The TargetID arg starts at 1, matching the first item, until validation writes
				// the user's choice.
				SetIntParamValue(ChangeTargetArgs.TargetID, 1);

				m_TARGET_ID.VisibleInLayout = true;

				m_TARGET_ID.OnSelectedItemChanged += delegate(object sender, EventArgs e) { };

				panel.AddControl(m_TARGET_ID);
			}
			return true;
		}

		protected override void OnDestroyPanel()
		{
			base.OnDestroyPanel();
		}

		/// <summary>
		/// Stores the excavator heights when those fields exist, then refuses an empty selection or
		/// an AT360 prism on old firmware. Finally it stores the excavator target id.
		/// </summary>
		protected override bool OnValidateData(out Brimeto.Notelib.NLSmartString errorMsg)
		{
			NLSmartString retMsg = null;
			errorMsg = retMsg;

			if (MeasureupSettings.Machine.IntValue == 2 || MeasureupSettings.Curb_n_Gutter_Counter_ID.IntValue == 1 || MeasureupSettings.Machine.IntValue == 4)
			{
				Framework.Converter.IDoubleFormatter formatter = Framework.Converter.Formatters.Instance.GetDoubleFormatter(Framework.Converter.DoubleFormatTypes.SignedNoThousandSep_5Decimals);
				// Both fields are parsed with the same signed five-decimal formatter used to show
				// them, written to the args, and then the default fields are reset to 0.
				m_default_Target_Height = formatter.FromString(this.m_Target_height.ValueText.ToString());
				m_default_Offset_Height = formatter.FromString(this.m_offset_height.ValueText.ToString());
				SetDoubleParamValue(ChangeTargetArgs.Height_of_Target_Excavator, m_default_Target_Height);
				SetDoubleParamValue(ChangeTargetArgs.Height_of_Vertical_Offset_Excavator, m_default_Offset_Height);
				m_default_Target_Height = 0;
				m_default_Offset_Height = 0;
			}

			ChangeTargetName ct = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			if (ct==null)
			{
				errorMsg = SCS900Strings.Err_ValueCannotBeEmpty;
				return false;
			}

			if (ct.m_prismType == Framework.Position.PrismTypes.ptAT360ResSmallM1)
			{
				if (DoAT360FirmwareVersionCheck() == false)
					return false;
			}


			// This runs only when the excavator id combo was created. Index 0 is stored as 1,
			// index 15 as 16.
			if(m_TARGET_ID != null)
				SetIntParamValue(ChangeTargetArgs.TargetID, m_TARGET_ID.SelectedIndex + 1);

			return true;
		}

		protected bool SetPrismInfoMC()
		{
			return true;
		}

		/// <summary>
		/// Applies the selection to the instrument and the args. When the new-custom-target entry
		/// is chosen, it is first added, and its new entry is applied instead. The body runs once
		/// inside do/while(false).
		/// </summary>
		protected override bool OnAction()
		{
			if ((m_TargetTypeCombo.SelectedItem as ChangeTargetName) == null)
			{
				ShowErrorMessage(SCS900Strings.Err_ValueCannotBeEmpty);
				return false;
			}


			ChangeTargetName prismType = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			if (prismType.m_prismType == Framework.Position.PrismTypes.ptCustomTarget)
			{
				if (ClickAddTargetButton() == false)
				{
					return false;
				}
				// ClickAddTargetButton reloads the combo and selects the new custom entry, so the
				// selection is read again here.
				prismType = m_TargetTypeCombo.SelectedItem as ChangeTargetName;
			}
			do
			{
				InstrumentsInterface.PrismModes prismMode;
				// Autolock is turned off only for the unmounted target and turned on for every
				// other type.
				if (prismType.m_prismType == Framework.Position.PrismTypes.ptUnMounted)
				{
					InstrumentsInterface.TheInstruments.SetAutolock(false);
				}
				else
				{
					InstrumentsInterface.TheInstruments.SetAutolock(true);
				}

				// In CPMT mode the name and type args are left unchanged. The instrument's prism
				// type is still set below.
				if(m_bForCPMT == false)
				{
					this.SetParamFixedTextValue(ChangeTargetArgs.CustomTargetName, prismType.m_prismName);
					this.SetIntParamValue(ChangeTargetArgs.ChangeTargetType, (int)prismType.m_prismType);
				}
				InstrumentsInterface.TheInstruments.SetCurrentPrismType(prismType.m_prismType);
				Framework.Position.PrismTypes currentPrism = prismType.m_prismType;
				// Works out the prism mode. For Slim it comes from the check-condition combo (0
				// Searching, 1 SearchingMeasuring, 2 AllTimes). For CTCT it comes from the method
				// combo (0 LostLock_DelayAlarmOff, 1 Neither, others ManualMode). Cylindrical uses
				// ExternalDevice, AT360 uses Reflector, and all other types use Neither.
				switch (currentPrism)
				{
					case Framework.Position.PrismTypes.ptBrimeto360Slim:
						switch (m_CheckRMTConditions.SelectedIndex)
						{
							case 0:
								prismMode = InstrumentsInterface.PrismModes.Searching;
								break;
							case 1:
								prismMode = InstrumentsInterface.PrismModes.SearchingMeasuring;
								break;
							case 2:
								prismMode = InstrumentsInterface.PrismModes.AllTimes;
								break;
							default:
								prismMode = InstrumentsInterface.PrismModes.Neither;
								break;
						}
						break;
					case Framework.Position.PrismTypes.ptCTCT:
						switch (m_TrackMethods.SelectedIndex)
						{
							case 0:
								prismMode = InstrumentsInterface.PrismModes.LostLock_DelayAlarmOff;
								break;
							case 1:
								prismMode = InstrumentsInterface.PrismModes.Neither;
								break;
							default:
								prismMode = InstrumentsInterface.PrismModes.ManualMode;
								break;
						}
						break;
					case Framework.Position.PrismTypes.ptCylindricalPrism:
						prismMode = InstrumentsInterface.PrismModes.ExternalDevice;
						break;
					case Framework.Position.PrismTypes.ptAT360ResSmallM1:
						prismMode = InstrumentsInterface.PrismModes.Reflector;
						break;
					default:
						prismMode = InstrumentsInterface.PrismModes.Neither;
						break;
				}
				InstrumentsInterface.TheInstruments.SetCurrentPrismMode(prismMode);
				if (!m_bForMC)
				{
					this.SetIntParamValue(ChangeTargetArgs.ChangeTargetPrismMode, (int)prismMode);
				}

				// Nikon instruments take the prism constant directly, and a failure aborts with a
				// connection error. Other instruments are given the stored target id when it is 0
				// or more, together with the mode just set.
				if (InstrumentsInterface.TheInstruments.IsInstrumentCapable(Framework.Position.InstrumentCapabilities.Nikon))
				{
					if (InstrumentsInterface.TheInstruments.SetInstrumentPrismConstant(prismType.m_prismConstant) == false)
					{
						ShowErrorMessage(SCS900Strings.Err_Ts_UnableToConnect);
						return false;
					}
				}
				else if (ChangeTargetArgs.ChangeTargetPrismID.IntValue >= 0)
				{
					InstrumentsInterface.TheInstruments.SetTargetId(
						ChangeTargetArgs.ChangeTargetPrismID.IntValue,
						InstrumentsInterface.TheInstruments.GetCurrentPrismMode());
				}
				this.SetDoubleParamValue(ChangeTargetArgs.ChangeTargetConstant, prismType.m_prismConstant);
				// The prism id and tilt-holder args are written only when their controls are
				// visible, so values hidden for this type keep their previous arg contents.
				if (m_RMTIDs.VisibleInLayout)
				{
					this.SetParamValue(ChangeTargetArgs.ChangeTargetPrismID, m_RMTIDs.SelectedItem.ToSmartString());
				}

				if (this.m_SupportTiltableButtonGroup.VisibleInLayout)
				{
					this.SetBoolParamValue(ChangeTargetArgs.ChangeTargetUseTiltable,
						this.m_SupportTiltableButtonGroup.IsChecked(0));
				}
				InstrumentsInterface.TheInstruments.SetATSMeasureAndUpdateRate();
			} while (false);

		    // Choosing CTCT always ends with an informational warning after the settings are
		    // applied.
		    if (prismType.m_prismType == Framework.Position.PrismTypes.ptCTCT)
		    {
		        ShowInfoMessage(SCS900Strings.Txt_Multitrack_Warning);
		    }
		    return true;
		}

		/// <summary>
		/// Asynchronous, cancellable check that polls the tracker channel until it sees the
		/// selected id or time runs out, then reports the result on the task's id list.
		/// </summary>
		private class CheckTargetIdCommand : AsynchronousCommand
		{
			private NLManualResetEvent m_cancelEvent;
			private NLSmartString m_resultMessage;
			private bool m_targetIdFound;
			private ChangeTargetTask m_task;
			private int m_foundTargetId = -1;

			public override bool IsCancelEnabled
			{
				get
				{
					return true;
				}
			}

			public CheckTargetIdCommand(ChangeTargetTask task)
				: base(task)
			{
				m_cancelEvent = new NLManualResetEvent(false);
				m_task = task;
			}

			/// <summary>
			/// Clears the previous result, shows the wait message and resets the cancel event
			/// before each run.
			/// </summary>
			protected override bool OnStart()
			{
				m_resultMessage = null;
				m_foundTargetId = -1;
				UpdateWaitMessageBox(SCS900Strings.Wait_CheckingTargetId);
				m_cancelEvent.Reset();
				return true;
			}

			protected override bool OnExecute()
			{
				// With a manual connection nothing is scanned. No message is set, so OnFinish
				// shows nothing.
				if (InstrumentsInterface.TheInstruments.IsManualConnection())
				{
					return true;
				}
				int expectedId = int.Parse(m_task.m_RMTIDs.SelectedItem.ToString());
				ChangeTargetName target = m_task.m_TargetTypeCombo.SelectedItem as ChangeTargetName;
				uint startTicks = NLHelpers.SafeGetTickCount();
				bool scanned = false;
				int targetId = 0;
				// Polls for 5000 tick-count units. The unsigned subtraction still gives the
				// elapsed count if the tick counter wraps between readings.
				while (NLHelpers.SafeGetTickCount() - startTicks < 5000u)
				{
					// A cancel request set by OnCancel ends the poll at the next pass, without a
					// result message.
					if (m_cancelEvent.WaitOne(0))
					{
						return false;
					}
					scanned = InstrumentsInterface.TheInstruments.ScanTrackerChannel(ref targetId);
					if (scanned && targetId == expectedId)
					{
						// A scanned id equal to the expected one is accepted when it lies in
						// range. Taken together, the clauses accept 1 to 16 for the cylindrical
						// prism and 1 to 8 for every other type.
						if ((target.m_prismType != Framework.Position.PrismTypes.ptCylindricalPrism && targetId > 0 && targetId < 9)
							|| (target.m_prismType == Framework.Position.PrismTypes.ptCylindricalPrism && targetId > 0 && targetId < 17)
							|| (target.m_prismType != Framework.Position.PrismTypes.ptAT360ResSmallM1 && targetId > 0 && targetId < 5)
							|| (target.m_prismType == Framework.Position.PrismTypes.ptAT360ResSmallM1 && targetId > 0 && targetId < 9))
						{
							m_resultMessage = SCS900Strings.Info_TargetIdFound;
							m_foundTargetId = targetId;
							m_targetIdFound = true;
							return true;
						}
					}
				}
				// On timeout, the last scan decides the result. Either nothing usable was read, or
				// a different id was seen; that id is kept as found so OnFinish can select it with
				// an error message.
				if (targetId == 0 || !scanned)
				{
					m_resultMessage = SCS900Strings.Err_CouldNotFindTargetIdFormat(NLSmartString.From(expectedId));
					return true;
				}
				m_resultMessage = SCS900Strings.Err_CoundNotFindCorrectTargetIdFormat(NLSmartString.From(expectedId), NLSmartString.From(targetId));
				m_foundTargetId = targetId;
				m_targetIdFound = true;
				return true;
			}

			/// <summary>
			/// When an id was found, it is selected in the task's id list and stored in the
			/// ChangeTargetPrismID arg, then the result message is shown. An id that is not in the
			/// list gives an invalid-id error instead.
			/// </summary>
			protected override bool OnFinish()
			{
				if (m_resultMessage != null)
				{
					if (m_targetIdFound)
					{
						INLFormattableSmartString item = m_task.m_RMTIDs.Items.FirstOrDefault(e => int.Parse(e.ToString()) == m_foundTargetId);
						if (item != null)
						{
							m_task.m_RMTIDs.SelectedItem = item;
							SetIntParamValue(ChangeTargetArgs.ChangeTargetPrismID, int.Parse(m_task.m_RMTIDs.SelectedItem.ToString()));
							ShowInfoMessage(m_resultMessage);
						}
						else
						{
							ShowErrorMessage(SCS900Strings.Err_InvalidTargetID);
						}
					}
					else
					{
						ShowErrorMessage(m_resultMessage);
					}
				}
				return true;
			}

			/// <summary>
			/// Only signals the polling loop and updates the wait text. OnExecute notices the
			/// signal and returns false.
			/// </summary>
			protected override bool OnCancel()
			{
				m_cancelEvent.Set();
				UpdateWaitMessageBox(SCS900Strings.Wait_Cancelling);
				return true;
			}
		}
	}
}
