namespace Evvovik.Sidexis.Business.Common.Contracts.Traybar
{
    /// <summary>
    /// Model of a window indicator shown in the tray bar; the data it shows is added by the
    /// implementing types.
    /// </summary>
    public interface IWindowIndicatorModel
    {
    }
}
