/*
 * Wraps the site model that an ISiteManager loads and exposes its address fields and header format
 * to bindings. The model is loaded once in the constructor; each property reads from and writes
 * straight to it and raises a change notification on every assignment.
 */
using Microsoft.Win32;
using VelnoLin.Business.SiteManagement;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// ViewModel for Practice
    /// </summary>
    public class SiteViewModel : VelnoLin.Presentation.Common.ViewModelBase
    {                        
        /// <summary>
        /// Initializes a new instance of the <see cref="SiteViewModel"/> class.
        /// </summary>
        /// <param name="practiceManager">The practice manager.</param>
        public SiteViewModel(ISiteManager practiceManager)
        {
            // The manager is queried only here, so the loaded model backs every property for the
            // lifetime of this view model.
            Model = practiceManager.LoadConfiguration();            
        }
        /// <summary>
        /// Returns the practice.
        /// </summary>
        public ISiteModel Model { get; private set; }

        public string Name
        {
            get => Model.Name;
            set
            {
                // No equality check, change tracking or validation: each assignment is written
                // through and notified, even when the value is unchanged.
                Model.Name = value;
                RaisePropertyChanged(() => Name);
            }
        }
        public string AdditionalInfo
        {
            get => Model.AdditionalInfo;
            set
            {
                Model.AdditionalInfo = value;
                RaisePropertyChanged(() => AdditionalInfo);
            }
        }
        public string Street
        {
            get => Model.Street;
            set
            {
                Model.Street = value;
                RaisePropertyChanged(() => Street);
            }
        }
        public string Zip
        {
            get => Model.Zip;
            set
            {
                Model.Zip = value;
                RaisePropertyChanged(() => Zip);
            }
        }
        public string City
        {
            get => Model.City;
            set
            {
                Model.City = value;
                RaisePropertyChanged(() => City);
            }
        }
        public string Country
        {
            get => Model.Country;
            set
            {
                Model.Country = value;
                RaisePropertyChanged(() => Country);
            }
        }
        public string Phone
        {
            get => Model.Phone;
            set
            {
                Model.Phone = value;
                RaisePropertyChanged(() => Phone);
            }
        }
        public string Fax
        {
            get => Model.Fax;
            set
            {
                Model.Fax = value;
                RaisePropertyChanged(() => Fax);
            }
        }
        public string EMail
        {
            get => Model.EMail;
            set
            {
                Model.EMail = value;
                RaisePropertyChanged(() => EMail);
            }
        }
        public string WebAddress
        {
            get => Model.WebAddress;
            set
            {
                Model.WebAddress = value;
                RaisePropertyChanged(() => WebAddress);
            }
        }
        public string Format
        {
            get => Model.Format;
            set
            {
                // Stored verbatim, without the normalisation or bracket validation that
                // SiteSettingsConfigViewModel applies.
                Model.Format = value;
                RaisePropertyChanged(() => Format);
            }
        }
    }
}
