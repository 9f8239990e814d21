/// <summary>
/// Holds a title and four flags (enabled, visible, required, default), all set by the constructor
/// and publicly writable afterwards.
/// </summary>
internal class DisplayOptions
{
    public string Title;
    public bool IsEnabled;
    public bool IsVisible;
    public bool IsRequired;
    public bool IsDefault;

    public DisplayOptions(string title, bool isEnabled, bool isVisible, bool isRequired, bool isDefault)
    {
        Title = title;
        IsEnabled = isEnabled;
        IsRequired = isRequired;
        IsVisible = isVisible;
        IsDefault = isDefault;
    }
}
