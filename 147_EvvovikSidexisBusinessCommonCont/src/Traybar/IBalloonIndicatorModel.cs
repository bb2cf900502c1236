namespace Evvovik.Sidexis.Business.Common.Contracts.Traybar
{
    /// <summary>
    /// Model of a balloon indicator shown in the tray bar; the data a balloon shows is added by the
    /// implementing types.
    /// </summary>
    public interface IBalloonIndicatorModel
    {
    }
}
