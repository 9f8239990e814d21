/*
 * Turns the attributes of one feature code into on-screen input controls, then checks and cleans
 * the values the user enters in them. The constructor walks the code attribute's attributes by
 * index and builds one control per supported type, in attribute order, into the shared Entries
 * list. Every other method reads that list. ValidateEntries and ClearUserValues decide which
 * entries fail and may delete stored user values. EnumerateControls flattens each entry's controls
 * for layout.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Configuration;
using Brimeto.SCS900.Cogo;
using Brimeto.SCS900.Data.DataManagement;
using Brimeto.SCS900.DataModel.Linear;
using Brimeto.SCS900.Framework.Catalog;
using Brimeto.SCS900.Framework.Data;
using Brimeto.SCS900.Framework.Terminator;
using Brimeto.SCS900.Framework.UI;
using Brimeto.SCS900.Framework.Utility;
using Brimeto.SCS900.Framework.Workflow;
using Brimeto.SCS900.Framework.WorkflowArgs;
using Brimeto.SCS900.GeodeticSupport;
using Brimeto.SCS900.Lib;
using Brimeto.SCS900.Map;
using Brimeto.SCS900.Resources;
using Brimeto.SCS900.Resources.Strings;
using Brimeto.SCS900.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace Brimeto.SCS900.FeatureSet
{
	internal class FxlEntryCollection
	{
		/// <summary>
		/// Holds the code attribute the entries were built from and is returned unchanged by
		/// GetCodeAttribute.
		/// </summary>
		protected FxlCodeAttribute CodeAttribute;

		/// <summary>
		/// Holds one control per accepted attribute, in the order of the attribute indices.
		/// </summary>
		protected List<AttributeControl> Entries = new List<AttributeControl>();

		public FxlEntryCollection(IGCUIFactory uiFactory, FxlCodeAttribute codeAttribute, IFeature feature, bool dateTimeOption, NLGeodeticLocation location)
		{
			CodeAttribute = codeAttribute;
			for (int j = 0; j < CodeAttribute.GetAttributeCount(); j++)
			{
				FXLAttribute attribute;
				// An index whose attribute cannot be fetched is skipped, so the entry count can be
				// lower than GetAttributeCount.
				if (!CodeAttribute.GetAttribute(j, out attribute))
				{
					continue;
				}
				if (attribute.Type() == FXLAttribute.AttributeType.String)
				{
					StringAttributeControl stringControl = new StringAttributeControl(uiFactory, attribute);
					Entries.Add(stringControl);
				}
				else if (attribute.Type() == FXLAttribute.AttributeType.Double)
				{
					DoubleAttributeControl doubleControl = new DoubleAttributeControl(uiFactory, attribute);
					Entries.Add(doubleControl);
				}
				else if (attribute.Type() == FXLAttribute.AttributeType.Integer)
				{
					IntegerAttributeControl integerControl = new IntegerAttributeControl(uiFactory, attribute);
					Entries.Add(integerControl);
				}
				else
				{
					if (attribute.Type() == FXLAttribute.AttributeType.File)
					{
						// File attributes get no control. A type matching none of the branches
						// below is also dropped without a control.
						continue;
					}
					if (attribute.Type() == FXLAttribute.AttributeType.Photo)
					{
						// Only photo controls receive the feature and the location.
						PhotoAttributeControl photoControl = new PhotoAttributeControl(uiFactory, attribute, feature, location);
						Entries.Add(photoControl);
					}
					else if (attribute.Type() == FXLAttribute.AttributeType.List)
					{
						ListAttributeControl listControl = new ListAttributeControl(uiFactory, attribute);
						Entries.Add(listControl);
					}
					else if (attribute.Type() == FXLAttribute.AttributeType.Date)
					{
						// Date and time controls both receive the dateTimeOption flag.
						DateAttributeControl dateControl = new DateAttributeControl(uiFactory, dateTimeOption, attribute);
						Entries.Add(dateControl);
					}
					else if (attribute.Type() == FXLAttribute.AttributeType.Time)
					{
						TimeAttributeControl timeControl = new TimeAttributeControl(uiFactory, dateTimeOption, attribute);
						Entries.Add(timeControl);
					}
				}
			}
		}

		public bool ValidateEntries(out NLSmartString errorMessage)
		{
			errorMessage = NLSmartString.Empty;
			foreach (AttributeControl control in Entries)
			{
				// A required entry must pass its own check. The first invalid one stops the loop,
				// and its message goes back to the caller.
				if (control.GetDataAttribute().m_eKeyinProperties == FXLAttribute.KeyinProperties.Required)
				{
					if (control.IsValueValid(out errorMessage))
					{
						continue;
					}
					return false;
				}
				// An entry that is not required and fails its check is rejected only if its first
				// control is editable text holding non-empty text. When the field is blank or is
				// not a text control, the stored value is deleted and the message is cleared, so
				// an unfilled field does not block validation.
				if (!control.IsValueValid(out errorMessage))
				{
					IGCEditableTextControl textControl = control.GetControls().First() as IGCEditableTextControl;
					if (textControl != null && !textControl.ValueText.IsEmpty())
					{
						return false;
					}
					control.GetDataAttribute().DeleteUserValue();
					errorMessage = NLSmartString.Empty;
				}
			}
			return true;
		}

		public void ClearUserValues()
		{
			NLSmartString errorMessage = NLSmartString.Empty;
			foreach (AttributeControl control in Entries)
			{
				// Unlike validation, this removes the value of every invalid entry, whether
				// required or not and whether text was typed or not.
				if (!control.IsValueValid(out errorMessage))
				{
					control.GetDataAttribute().DeleteUserValue();
				}
			}
		}

		public IEnumerable<IGCUIControl> EnumerateControls()
		{
			// Controls are yielded lazily, entry by entry, in the same order as Entries.
			foreach (AttributeControl item in Entries)
			{
				foreach (IGCUIControl control in item.GetControls())
				{
					yield return control;
				}
			}
		}

		public FxlCodeAttribute GetCodeAttribute()
		{
			return CodeAttribute;
		}
	}
}
