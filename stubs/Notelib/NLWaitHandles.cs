// Stand-in for the host application: Brimeto.Notelib wait handles.
namespace Brimeto.Notelib
{
    using System.Threading;

    /// <summary>
    /// An event that stays signalled until reset.
    /// </summary>
    public class NLManualResetEvent : EventWaitHandle
    {
        public NLManualResetEvent(bool initialState)
            : base(initialState, EventResetMode.ManualReset)
        {
        }
    }

    /// <summary>
    /// An event that resets itself or stays signalled, as chosen.
    /// </summary>
    public class NLEventWaitHandle : EventWaitHandle
    {
        public NLEventWaitHandle(bool initialState, EventResetMode mode)
            : base(initialState, mode)
        {
        }
    }
}
