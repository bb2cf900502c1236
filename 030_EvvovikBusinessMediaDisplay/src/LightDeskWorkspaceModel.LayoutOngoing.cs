namespace Evvovik.Business.MediaDisplay
{
    public partial class LightDeskWorkspaceModel
    {
        /// <summary>
        /// Announces that <see cref="IsLayoutOngoing"/> changed: the exportable image views, which
        /// are withheld while a layout runs, are raised as changed.
        /// </summary>
        private void NotifyLayoutOngoingChanged()
        {
            RaiseMediaWorkspaceBaseProperties();
        }
    }
}
