namespace VelnoLin.Fundamentals.UI.Controls.OpenDialog.Helper
{
    /// <summary>
    /// The Windows known folders the open dialog can show under the computer. The member name is
    /// used as the folder's display name.
    /// </summary>
    public enum KnownFolder
    {
        Desktop,
        Documents,
        Downloads,
        Pictures,
    }
}
