namespace VelnoLin.Business.MediaManagement.Annotations
{
    /// <summary>
    /// How the focus point crosshair is drawn.
    /// </summary>
    public enum FocusPointAppearance
    {
        Default,
        Enhanced
    }
}
