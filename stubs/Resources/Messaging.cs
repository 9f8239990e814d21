// Stand-in for the host application: Brimeto.SCS900.Framework.Messaging, the messages features receive.
namespace Brimeto.SCS900.Framework.Messaging
{
    /// <summary>What a message to a feature is about.</summary>
    public enum FEATURE_MSG_ID
    {
        FEATURE_MSG_CHANGE,
        POSITION_UPDATE,
    }

    /// <summary>A message handed to a feature.</summary>
    public interface IGenericArgs
    {
        FEATURE_MSG_ID MsgID { get; }
    }
}
