// Stand-in for the host application: which top control of the map screen is meant.
namespace Brimeto.SCS900.Framework.Map
{
    /// <summary>A top control (row) of the map screen.</summary>
    public enum TopControlType
    {
        BothTopControls,
        CONTROL_SECOND,
        Commit,
        FIRST_TOP_CONTROL,
        First,
        FirstControl,
        FirstRow,
        FirstTopControl,
        OneRoadInfoControlAndButtons,
        SECOND_TOP_CONTROL,
        Second,
        SecondControl,
        SecondRow,
        SecondTop,
        SecondTopControl,
        SecondTopType,
        SplitGraphicList,
        SubMessageBar,
        THIRD_TOP_CONTROL,
        TOPCONTROL_TYPE_LEFT,
        TOPCONTROL_TYPE_MIDDLE,
        TOP_CONTROL_LINE_MATCH,
        Third,
        ThirdRow,
        ThirdTopControl,
        ThirdTopType,
        TopRow,
        Type2,
    }
}
