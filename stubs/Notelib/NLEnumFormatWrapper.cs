// Stand-in for the host application: Brimeto.Notelib.NLEnumFormatWrapper, a value shown by its name.
namespace Brimeto.Notelib
{
    /// <summary>
    /// Wraps a value (an enum member, a point, a flag) so that lists show it by the name the subclass gives it.
    /// </summary>
    public abstract class NLEnumFormatWrapper<T> : INLFormattableSmartString
    {
        protected NLEnumFormatWrapper(T value)
        {
            Value = value;
        }

        public T Value { get; }

        public NLSmartString ToSmartString()
        {
            return GetName(Value);
        }

        public override string ToString()
        {
            return NLSmartString.SafeToString(GetName(Value));
        }

        protected abstract NLSmartString GetName(T value);
    }
}
