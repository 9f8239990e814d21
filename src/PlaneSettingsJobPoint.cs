using Brimeto.SCS900.Resources;
using Notelib = Brimeto.Notelib;
using Framework = Brimeto.SCS900.Framework;

internal class YesNoFormatWrapper	: Notelib.NLEnumFormatWrapper<bool>
{
	public bool IsYes { get { return Value; } }
	public YesNoFormatWrapper(bool value)
		: base(value)
	{
	}
	/// <summary>
	/// Translate an enumeration value into a name
	/// </summary>
	/// <param name="value">value to be translated</param>
	/// <returns>localized string</returns>
	protected override Notelib.NLSmartString GetName(bool value)
	{
		if (IsYes == false)
			return SCS900Strings.Value_No;
		else
			return SCS900Strings.Value_Yes;
	}
}


internal class PointSubTypeFormatWrapper : Notelib.NLEnumFormatWrapper<Framework.Data.jobPointSubType>
{
	public PointSubTypeFormatWrapper(Framework.Data.jobPointSubType value)
		: base(value)
	{
	}
	/// <summary>
	/// Translate an enumeration value into a name
	/// </summary>
	/// <param name="value">jobPointSubType to be translated</param>
	/// <returns>localized string</returns>
	protected override Notelib.NLSmartString GetName(Framework.Data.jobPointSubType value)
	{
		switch (value)
		{
			case Framework.Data.jobPointSubType.DL_LINE: return SCS900Strings.Value_LineType_Line;
			case Framework.Data.jobPointSubType.DL_AREA: return SCS900Strings.Value_LineType_Area;
			case Framework.Data.jobPointSubType.DL_BREAK: return SCS900Strings.Value_LineType_Breakline_Open;
			case Framework.Data.jobPointSubType.DL_VOLBOUND: return SCS900Strings.Value_LineType_VolumeBndry;
			case Framework.Data.jobPointSubType.DL_BNDRY: return SCS900Strings.Value_LineType_OuterBndry;
			default: return SCS900Strings.Value_N_A;

		}
	}
}
