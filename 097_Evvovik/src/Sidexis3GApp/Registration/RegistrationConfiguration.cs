using System;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Sidexis3GApp.Registration
{
    /// <summary>
    /// The station's registration state: when the product was first started here and whether the
    /// registration hint is still shown.
    /// </summary>
    public class RegistrationConfiguration : IVersionableConfiguration
    {
        public string TypeIdentifier => nameof(RegistrationConfiguration);

        /// <summary>
        /// The first start on this station; null until it has been recorded.
        /// </summary>
        public DateTime? InstallationDate { get; set; }

        public bool ShowRegistrationHint { get; set; }
    }
}
