/*
 * Declares named keys for change-elevation workflow args and registers five typed entries with the
 * base args, two as double and three as bool.
 */
using Brimeto.Notelib;
using Brimeto.SCS900.Framework.Workflow;

namespace Brimeto.SCS900.FeatureSet
{
    public class ChangeElevationArgs : BaseWorkflowArgs
    {
      public const string ORIGINAL_ELEVATION = "OriginalElevation" ;

      public const string ELEVATION = "Elevation" ;

      public const string IS_OFFSET = "IsOffset" ;

      public const string IS_2D = "Is2D" ;

      public const string HIDE_CANCEL = "HideCancel" ;

      public ChangeElevationArgs()
      {
         // The registered keys come from Decode calls, not from the constants above, so editing a
         // constant does not change what is registered.
         AddDataType(global::XorStringDecoder.Decode("", 62441), typeof(double));
         AddDataType(global::XorStringDecoder.Decode("", 61645), typeof(double));
         AddDataType(global::XorStringDecoder.Decode("", 63436), typeof(bool));
         AddDataType(global::XorStringDecoder.Decode("", 60499), typeof(bool));
         AddDataType(global::XorStringDecoder.Decode("", 58150), typeof(bool));
      }
    }
}
