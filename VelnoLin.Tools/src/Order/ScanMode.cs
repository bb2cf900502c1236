namespace VelnoLin.Tools.Order
{
    /// <summary>
    /// The scan mode of an order; Standard is zero, so an unset value reads as Standard.
    /// </summary>
    public enum ScanMode
    {
        Standard = 0,
        Oem = 1,
        ShortcutMode = 2
    }
}
