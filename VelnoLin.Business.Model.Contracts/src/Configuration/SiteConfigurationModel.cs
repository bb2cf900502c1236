namespace VelnoLin.Business.Model.Contracts.Configuration
{
    /// <summary>The global configuration of the site (practice/clinic) the installation belongs to.</summary>
    public class SiteConfigurationModel : IVersionableConfiguration
    {
        /// <summary>The site's name, written into exported images as institution/station.</summary>
        public string Name { get; set; }

        public string TypeIdentifier => nameof(SiteConfigurationModel);
    }
}
