using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.SiteManagement.Resources.Services
{
    /// <summary>
    /// Shorthands of the site management modules for calls on the site manager.
    /// </summary>
    public static class SiteManagerExtensions
    {
        /// <summary>
        /// Saves the site data and keeps the stored logo (no new logo is given).
        /// </summary>
        public static void SaveConfiguration(this ISiteManager siteManager, ISiteModel siteModel)
        {
            siteManager.SaveConfiguration(siteModel, null);
        }
    }
}
