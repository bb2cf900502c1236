namespace VelnoLin.Fundamentals.UI.Controls.OptionsControl
{
    /// <summary>
    /// The symbol an options dialog shows beside its question. None shows no symbol.
    /// </summary>
    public enum OptionsIcon
    {
        None,
        Information,
        Warning,
        Error,
    }
}
