// Stand-in for the host application: a button of the instrument joystick.
namespace Brimeto.SCS900.UI
{
    /// <summary>A button of the joystick.</summary>
    public interface IGCJoystickButton : IGCUIControl
    {
    }
}
