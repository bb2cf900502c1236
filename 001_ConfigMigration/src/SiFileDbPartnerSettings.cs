/*
 * Holds one partner entry's settings, with every value kept as a string. The constructor first
 * applies fixed defaults to all settings except the partner name and mailbox filename, then stores
 * those two from its arguments. After construction, any property can be overwritten through its
 * internal setter.
 */
using Microsoft.Win32;

namespace ConfigMigration
{
    /// <summary>
    /// Partner settings as parsed from the configuration file C:\Evvovik\SiFileDB.ini.
    /// </summary>
    internal class SiFileDbPartnerSettings
    {
        /// <summary>
        /// Defaults are applied before the two arguments are stored, and the default routine never
        /// touches PartnerName or MailboxFilename, so the order of these steps does not change the
        /// result; a null argument is stored as null.
        /// </summary>
        internal SiFileDbPartnerSettings(string partnerName, string mailboxFilename)
        {
            this.InitializePropertiesWithDefaults();
            this.PartnerName = partnerName;
            this.MailboxFilename = mailboxFilename;
        }

        internal string PartnerName
        {
            get;
            set;
        }

        internal string MailboxFilename
        {
            get;
            set;
        }

        /// <summary>
        /// Flag-like settings such as this one are strings, and their default is the text "0"
        /// rather than a number or bool, so callers must compare them as text.
        /// </summary>
        internal string MakesMoney
        {
            get;
            set;
        }

        internal string HasPatient
        {
            get;
            set;
        }

        internal string Analyst
        {
            get;
            set;
        }

        internal string AutoMailNew
        {
            get;
            set;
        }

        internal string UseAlsoManualId
        {
            get;
            set;
        }

        internal string PatientInFilename
        {
            get;
            set;
        }

        internal string TaskSwitch
        {
            get;
            set;
        }

        /// <summary>
        /// TaskPath, WndClass and ExternalManufacturerProfile default to an empty string instead of
        /// "0", because they hold text values rather than flags.
        /// </summary>
        internal string TaskPath
        {
            get;
            set;
        }

        internal string WndClass
        {
            get;
            set;
        }

        internal string ReceiveVolume
        {
            get;
            set;
        }

        internal string DicomDir
        {
            get;
            set;
        }

        internal string FaceScan
        {
            get;
            set;
        }

        internal string ExternalManufacturer
        {
            get;
            set;
        }

        internal string ExternalManufacturerProfile
        {
            get;
            set;
        }

        internal string Support16BitXI
        {
            get;
            set;
        }

        internal string Support16BitXP
        {
            get;
            set;
        }

        internal string Support16BitXC
        {
            get;
            set;
        }

        internal string Support16BitXS
        {
            get;
            set;
        }

        internal string Support16BitV
        {
            get;
            set;
        }

        /// <summary>
        /// After this runs, every property except PartnerName and MailboxFilename has a non-null
        /// value: the sixteen flag settings are "0" and the three text settings are empty.
        /// </summary>
        private void InitializePropertiesWithDefaults()
        { //parameters otherwise read from registry
            this.MakesMoney = "0";
            this.HasPatient = "0";
            this.Analyst = "0";
            this.AutoMailNew = "0";
            this.UseAlsoManualId = "0";
            this.PatientInFilename = "0";
            this.TaskSwitch = "0";
            this.TaskPath = string.Empty;
            this.WndClass = string.Empty;
            this.ReceiveVolume = "0";
            this.DicomDir = "0";
            this.FaceScan = "0";
            this.ExternalManufacturer = "0";
            this.ExternalManufacturerProfile = string.Empty;
            this.Support16BitXI = "0";
            this.Support16BitXP = "0";
            this.Support16BitXC = "0";
            this.Support16BitXS = "0";
            this.Support16BitV = "0";
        }
    }
}
