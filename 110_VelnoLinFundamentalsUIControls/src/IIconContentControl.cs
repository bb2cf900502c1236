namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// A control that shows an icon beside its content; visual rules resize the icon through
    /// these properties.
    /// </summary>
    public interface IIconContentControl
    {
        double IconWidth { get; set; }

        double IconHeight { get; set; }
    }
}
