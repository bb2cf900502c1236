/*
 * Backs an editing view for one site's settings: address fields, a logo, a font size per printed
 * header row, two site flags, and a header layout made of four rows of placeholder tokens. The
 * constructor parses the stored format string into four observable rows; in that string [CRLF]
 * separates rows and spaces separate tokens. Any change to a row, an address field or the logo
 * calls ShowPreview. ShowPreview rebuilds the format string from the rows, writes it back to the
 * configuration, and refreshes the four preview strings through SiteFormatter. Every edit goes
 * through SetHasChanges, which marks the model's content as modified and possibly as needing a
 * restart. Validation runs through the IDataErrorInfo indexer, which checks the site name and the
 * bracket syntax of the format and copies the outcome into the model's validation error.
 */
using VelnoLin.Business.SiteManagement;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts.Settings;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using VelnoLin.Tools.Extensions;
using Evvovik.Presentation.SiteManagement.Contracts;

namespace Evvovik.SiteManagement
{
    /// <summary>
    /// Implements IDataErrorInfo, so bindings with data-error validation ask the indexer for a
    /// message per bound property; Error returns an empty string, so no object-level message is
    /// ever reported.
    /// </summary>
    public class SiteSettingsConfigViewModel : ViewModelBase, System.ComponentModel.IDataErrorInfo
    {
        /// <summary>
        /// The underlying SettingsModel containing all the information of this Module's content
        /// </summary>
        private readonly SiteSettingsConfigModel _model;

        /// <summary>
        /// Last bitmap produced by the Logo getter; it is returned again when the transient stream
        /// can no longer be read.
        /// </summary>
        private BitmapSource _logo;
        /// <summary>
        /// True until the Format setter first runs; while true, the Format getter writes a default
        /// layout into an empty stored format. ShowPreview at the end of the constructor sets the
        /// format, so the default is applied only during construction.
        /// </summary>
        private bool _isFirstCall;

        /// <summary>
        /// Set by the first SetHasChanges call and never cleared here; the indexer returns Name and
        /// Format messages only once it is set, so an untouched site shows no messages.
        /// </summary>
        private bool _hasChanges;
        /// <summary>
        /// Set by any address field or Format change; once set, an empty Name counts as an error in
        /// the indexer's overall validity check.
        /// </summary>
        private bool _hasSiteNameChanges;
        private string _globalInfoString;

        /// <summary>
        /// Rendered text of the four header rows, assigned only by ShowPreview.
        /// </summary>
        private string _previewRow0;
        private string _previewRow1;
        private string _previewRow3;
        private string _previewRow2;

        /// <summary>
        /// The order of steps matters. HeaderBaseComponents must be filled before the rows are
        /// parsed, because parsing looks tokens up there for their labels. _isFirstCall must be
        /// true before Format is first read, so an empty stored format becomes the default layout.
        /// </summary>
        public SiteSettingsConfigViewModel(SiteSettingsConfigModel siteSettingsConfigModel)
        {
            this._model = siteSettingsConfigModel;
            this._hasSiteNameChanges = false;
            this._hasChanges = false;
            this.PreviewPracticeData = new ObservableCollection<string>();
            this.HeaderBaseComponents = new ObservableCollection<HeaderInfoComponent>();
            // Each entry pairs a localized label with the token that stands for it in the format
            // string; these ten tokens are the names HasInvalidTemplates accepts, apart from CRLF,
            // which only separates rows.
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.SiteName, "[NAME]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.AdditionalInfo, "[ADDNAME]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.Street, "[STREET]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.Zip, "[ZIP]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.City, "[CITY]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.Country, "[COUNTRY]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.Phone, "[TELEPHONE]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.Fax, "[FAX]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.Email, "[EMAIL]"));
            HeaderBaseComponents.Add(new HeaderInfoComponent(Resources.Properties.Resources.WebAddress, "[WEB]"));
            this.AvailableFontSizes = new List<string>() { "7", "8", "9", "10", "11", "12", "14", "16" };
            // These empty collections are replaced below by the parsed rows, which get their own
            // CollectionChanged subscription inside GetHeaderInfoComponentsPerRow.
            this.Row0 = new ObservableCollection<HeaderInfoComponent>();
            Row0.CollectionChanged += this.OnCollectionPropertyChanged;
            this.Row1 = new ObservableCollection<HeaderInfoComponent>();
            Row1.CollectionChanged += this.OnCollectionPropertyChanged;
            this.Row2 = new ObservableCollection<HeaderInfoComponent>();
            Row2.CollectionChanged += this.OnCollectionPropertyChanged;
            this.Row3 = new ObservableCollection<HeaderInfoComponent>();
            Row3.CollectionChanged += this.OnCollectionPropertyChanged;
            _isFirstCall = true;
            // Adding a logo is always allowed, deleting only while Logo yields an image, and
            // previewing only while SiteFormatter accepts the current configuration.
            this.AddLogoCommand = new OwsUICommand(p => this.AddLogo(), p => true);
            this.PreviewCommand = new OwsUICommand(this.Preview, this.CanRefresh);
            this.DeleteLogoCommand = new OwsUICommand(p => this.DeleteLogo(), p => this.Logo != null);
            // Reading Format here applies the default layout if the stored format is empty; the
            // default yields Row0 [NAME], Row1 [STREET], Row2 [ZIP] and [CITY], Row3 [EMAIL].
            this.Row0 = this.GetHeaderInfoComponentsPerRow(0);
            this.Row1 = this.GetHeaderInfoComponentsPerRow(1);
            this.Row2 = this.GetHeaderInfoComponentsPerRow(2);
            this.Row3 = this.GetHeaderInfoComponentsPerRow(3);
            // Rebuilds Format from the parsed rows and renders the preview, which also clears
            // _isFirstCall through the Format setter. If the rebuilt text differs from the stored
            // one, the site is marked modified right away; for example, a stored "[NAME]  [CITY]"
            // with two spaces comes back with one.
            this.ShowPreview();
        }

        #region HeaderComponent DnD

        /// <summary>
        /// The four rows make up Format in this order; BuildFormatString reads them and every
        /// collection change re-renders the preview.
        /// </summary>
        public ObservableCollection<HeaderInfoComponent> Row0 { get; set; }

        public ObservableCollection<HeaderInfoComponent> Row1 { get; set; }

        public ObservableCollection<HeaderInfoComponent> Row2 { get; set; }

        public ObservableCollection<HeaderInfoComponent> Row3 { get; set; }

        /// <summary>
        /// Lookup of the known tokens and their labels, filled once in the constructor and used
        /// when parsing rows.
        /// </summary>
        public ObservableCollection<HeaderInfoComponent> HeaderBaseComponents { get; private set; }

        public VelnoLin.Presentation.Common.Contracts.IOwsUICommand PreviewCommand { get; }

        public VelnoLin.Presentation.Common.Contracts.IOwsUICommand AddLogoCommand { get; }

        public VelnoLin.Presentation.Common.Contracts.IOwsUICommand DeleteLogoCommand { get; }

        /// <summary>
        /// Cleared by ShowPreview on each refresh.
        /// </summary>
        public ObservableCollection<string> PreviewPracticeData { get; }

        private void Preview(object command)
        {
            this.ShowPreview();
        }

        /// <summary>
        /// CanExecute of PreviewCommand; it asks SiteFormatter to validate the configuration rather
        /// than using the bracket check in IsValidFormat.
        /// </summary>
        private bool CanRefresh(object command)
        {
            return this.IsPreviewValid();
        }

        /// <summary>
        /// Shared handler for all four rows: any add, remove, move or replace re-runs ShowPreview,
        /// which writes the new layout back into Format.
        /// </summary>
        private void OnCollectionPropertyChanged(object sender, NotifyCollectionChangedEventArgs args)
        {
            this.ShowPreview();
        }

        /// <summary>
        /// Parses one row of Format into components. The format is cut at [CRLF] markers, the
        /// chosen row is cut at spaces, and each non-blank piece becomes a component. A piece that
        /// matches a known token exactly (case-sensitive) gets that token's label. Anything else
        /// becomes a component holding the raw text: literal text, or tokens without a space
        /// between them such as [ZIP][CITY].
        /// </summary>
        private ObservableCollection<HeaderInfoComponent> GetHeaderInfoComponentsPerRow(int rowId)
        {
            var rawStrings = new List<string>();
            var componentTemplates = new ObservableCollection<HeaderInfoComponent>();
            // Only rows 0 to 3 exist; any other id throws.
            if (rowId < 0 || rowId > 3)
            {
                throw new IndexOutOfRangeException("SiteManagement - RowId must be between 0 and 3.");
            }

            // StringSplitOptions.None keeps empty segments so indices stay aligned with rows:
            // "[CRLF][STREET]" gives "" for row 0 and "[STREET]" for row 1.
            string[] templates = this.Format.Split(new[] { "[CRLF]" }, StringSplitOptions.None);

            // A format with no segment for rowId yields an empty row instead of an exception; for
            // example, "[NAME]" has no row 2.
            string FormatedRow = rowId < templates.Length ? templates[rowId] : string.Empty;
            if (FormatedRow == null)
            {
                return componentTemplates;
            }

            // format string might be split-able
            if (FormatedRow.Contains(" "))
            {
                // Consecutive spaces produce empty pieces, which the blank check below discards.
                var spaceSplittedStrings = FormatedRow.Split(' ');
                rawStrings.AddRange(spaceSplittedStrings);
            }
            else
            {
                rawStrings.Add(FormatedRow);
            }

            foreach (string entry in rawStrings)
            {
                if (!entry.IsNullOrWhiteSpace())
                {
                    var hic = this.HeaderBaseComponents.FirstOrDefault(c => c.FormatText == entry);
                    componentTemplates.Add(hic != null ? new HeaderInfoComponent(hic.DisplayText, entry) : new HeaderInfoComponent(entry));
                }
            }

            // The returned collection replaces a row property, so it is subscribed here to keep
            // triggering ShowPreview on edits.
            componentTemplates.CollectionChanged += this.OnCollectionPropertyChanged;
            return componentTemplates;
        }

        /// <summary>
        /// Serializes the rows back into the format string: tokens joined by single spaces, rows
        /// joined by [CRLF]. The separator is written even after an empty row, so row positions
        /// survive a round trip through GetHeaderInfoComponentsPerRow. For example, Row0 [NAME],
        /// Row1 empty, Row2 [ZIP] [CITY] and Row3 empty give "[NAME][CRLF][CRLF][ZIP] [CITY]"; all
        /// rows empty give "[CRLF][CRLF][CRLF]".
        /// </summary>
        private string BuildFormatString()
        {
            StringBuilder builder = new StringBuilder();

            if (this.Row0.Count > 0)
            {
                foreach (HeaderInfoComponent hic in this.Row0)
                {
                    builder.Append(hic.FormatText);
                    builder.Append(" ");
                }

                // remove whitespace at and of row, if any
                builder.Remove(builder.Length - 1, 1);
            }

            builder.Append("[CRLF]");

            if (this.Row1.Count > 0)
            {
                foreach (HeaderInfoComponent hic in this.Row1)
                {
                    builder.Append(hic.FormatText);
                    builder.Append(" ");
                }

                // remove whitespace at and of row, if any
                builder.Remove(builder.Length - 1, 1);
            }

            builder.Append("[CRLF]");

            if (this.Row2.Count > 0)
            {
                foreach (HeaderInfoComponent hic in this.Row2)
                {
                    builder.Append(hic.FormatText);
                    builder.Append(" ");
                }

                // remove whitespace at and of row, if any
                builder.Remove(builder.Length - 1, 1);
            }

            builder.Append("[CRLF]");

            if (this.Row3.Count > 0)
            {
                foreach (HeaderInfoComponent hic in this.Row3)
                {
                    builder.Append(hic.FormatText);
                    builder.Append(" ");
                }

                // remove whitespace at and of row, if any
                builder.Remove(builder.Length - 1, 1);
            }

            // No separator follows row 3, so the result always holds exactly three [CRLF] markers.
            return builder.ToString();
        }

        /// <summary>
        /// Checks that the format has as many '[' as ']' and only known bracketed tokens. A null or
        /// empty format counts as valid and leaves the model's validation error untouched.
        /// Otherwise the error text is set or cleared on every call, so each indexer query also
        /// updates the model.
        /// </summary>
        private bool IsValidFormat()
        {
            if (string.IsNullOrEmpty(this.Format))
            {
                return true;
            }

            int openingTags = 0;
            int closingTags = 0;

            // count opening and closing brackets
            char[] innerEntriesCharArray = this.Format.ToCharArray();
            for (int i = 0; i < innerEntriesCharArray.Length; i++)
            {
                char current = innerEntriesCharArray[i];
                if (current == '[')
                {
                    openingTags++;
                }

                if (current == ']')
                {
                    closingTags++;
                }
            }

            // The token check runs only when the counts match; "[NAME" has one opening and no
            // closing bracket and fails without it.
            bool isValid = openingTags == closingTags && !this.HasInvalidTemplates();

            // Keeps the model's error in step with the latest format, whichever property the
            // indexer was asked about.
            this._model.Content.ValidationError = !isValid ? Resources.Properties.Resources.FormatError : string.Empty;

            return isValid;
        }

        /// <summary>
        /// Returns true when a bracketed token is not one of the known names. It splits at every
        /// bracket and tracks each piece's character offset in Format. A piece is a token only if
        /// the character at its offset is '[' and the one right after it is ']'. The offset grows
        /// by the piece length, plus 2 for a token's brackets. ToUpper makes the comparison
        /// case-insensitive, so [name] passes.
        /// </summary>
        private bool HasInvalidTemplates()
        {
            // prepare
            int templateCharNumber = 0;
            var validTokens = new List<string>() { "NAME", "ADDNAME", "STREET", "ZIP", "CITY", "COUNTRY", "TELEPHONE", "FAX", "EMAIL", "WEB", "CRLF" };

            // get templates, ([] removed)
            string[] templateNames = this.Format.Split(new string[] { "[", "]" }, StringSplitOptions.None);

            // check if format contains invalid strings
            for (int i = 0; i < templateNames.Length; i++)
            {
                string tokenName = templateNames[i];
                bool isTemplate = false;

                // a token is a template only if it is enclosed by brackets at the current offset
                if (this.Format.Length > templateCharNumber + tokenName.Length + 1)
                {
                    // For "[NAME] x[FOO]" the pieces are "", "NAME", " x", "FOO" and "". NAME has
                    // '[' at 0 and ']' at 5 and passes, moving the offset to 6. " x" is plain text
                    // and moves it to 8. FOO has '[' at 8 and ']' at 12, so the method returns
                    // true.
                    if (this.Format[templateCharNumber] == '[' && this.Format[templateCharNumber + tokenName.Length + 1] == ']')
                    {
                        isTemplate = true;
                    }
                }

                if (!isTemplate)
                {
                    templateCharNumber = templateCharNumber + tokenName.Length;
                    continue;
                }

                // Skips the token plus its two brackets.
                templateCharNumber = templateCharNumber + tokenName.Length + 2;

                // check token
                if (!validTokens.Contains(tokenName.ToUpper()))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Lets the user pick an image and loads the whole file into a MemoryStream held as the
        /// model's transient logo. It records only the file name, without its directory. Reading
        /// all bytes up front means the stream does not keep the file open. After a confirmed
        /// dialog the site is marked modified, and Logo is re-raised so the view re-reads it
        /// through the getter.
        /// </summary>
        private void AddLogo()
        {
            // Create OpenFileDialog
            Microsoft.Win32.OpenFileDialog dlg = new Microsoft.Win32.OpenFileDialog();

            // Set filter for file extension and default file extension
            dlg.DefaultExt = ".*";
            // A localized label, then '|', then the semicolon-separated patterns, which is the
            // filter format OpenFileDialog expects.
            dlg.Filter = Evvovik.Sidexis.Common.Resources.Properties.Resources.FileSelection_ImageFiles + "| *.jpg; *.jpeg; *.jpe; *.jfif; *.png; *.tiff; *.tif; *.bmp; *.gif";
            dlg.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures);

            // Display OpenFileDialog by calling ShowDialog method 
            bool? result = dlg.ShowDialog();

            // Get the selected file name
            if (result == true)
            {
                // Open document 
                string filename = dlg.FileName;
                string shortfilename = Path.GetFileName(filename);

                // Path.GetFileName returns null only for a null path; the model is updated only
                // with a name.
                if (shortfilename != null)
                {
                    byte[] fileBytes = File.ReadAllBytes(filename);
                    this._model.TransientLogo = new MemoryStream(fileBytes);
                    this._model.LogoFilename = shortfilename;
                }

                // A logo change does not require a restart; it only marks the content modified.
                this.SetHasChanges(false);
                RaisePropertyChanged("Logo");
                this.ShowPreview();
            }
        }

        /// <summary>
        /// Clears every source the Logo getter consults: the transient stream, its file name and
        /// the stored configuration logo. The getter then returns null and DeleteLogoCommand's
        /// condition turns false.
        /// </summary>
        private void DeleteLogo()
        {
            this._model.LogoFilename = null;
            this._model.TransientLogo = null;
            if (this._model.SiteConfiguration != null)
            {
                this._model.SiteConfiguration.Logo = null;
            }

            this.SetHasChanges(false);
            RaisePropertyChanged("Logo");
            this.ShowPreview();
        }

        /// <summary>
        /// Validates the current configuration, whose Format ShowPreview keeps in sync with the
        /// rows.
        /// </summary>
        private bool IsPreviewValid()
        {
            var formatter = new VelnoLin.Business.SiteManagement.SiteFormatter(this._model.SiteConfiguration);
            return formatter.IsValidFormat();
        }

        /// <summary>
        /// Refresh path for every layout, address and logo edit. It first writes the rows back into
        /// Format, so the formatter works on the current layout. It then clears the previews and
        /// assigns entries 0 to 3 of ParseFormat's result to the four preview rows. The Format
        /// write can itself mark the site as changed when the text differs.
        /// </summary>
        private void ShowPreview()
        {
            this.Format = this.BuildFormatString();
            var formatter = new VelnoLin.Business.SiteManagement.SiteFormatter(this._model.SiteConfiguration);
            this.PreviewPracticeData.Clear();

            // Reset first so rows left out of the result show nothing rather than old text.
            this.PreviewRow0 = string.Empty;
            this.PreviewRow1 = string.Empty;
            this.PreviewRow2 = string.Empty;
            this.PreviewRow3 = string.Empty;

            var previewEntries = formatter.ParseFormat().ToList();
            if (previewEntries.Count > 0)
            {
                // A null entry leaves its preview row empty.
                if (previewEntries[0] != null)
                {
                    this.PreviewRow0 = previewEntries[0];
                }

                if (previewEntries[1] != null)
                {
                    this.PreviewRow1 = previewEntries[1];
                }

                if (previewEntries[2] != null)
                {
                    this.PreviewRow2 = previewEntries[2];
                }

                if (previewEntries[3] != null)
                {
                    this.PreviewRow3 = previewEntries[3];
                }
            }
        }

        #endregion HeaderComponent DnD

        /// <summary>
        /// Gets or sets the Name
        /// Description : Name of the site
        /// </summary>
        public string Name
        {
            get
            {
                return this._model.SiteConfiguration?.Name;
            }

            set
            {
                // An unchanged value is ignored, so no modification flag or preview refresh
                // happens. A real change marks the content modified without a restart, enables the
                // site-name check, and re-renders the preview with the new value.
                if (_model.SiteConfiguration.Name != value)
                {
                    _model.SiteConfiguration.Name = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Name");
                    this.ShowPreview();
                }
            }
        }

        /// <summary>
        /// Gets or sets the AdditionalInfo
        /// Description : Additional information about the site
        /// </summary>
        public string AdditionalInfo
        {
            get
            {
                return this._model.SiteConfiguration?.AdditionalInfo;
            }

            set
            {
                // Same pattern as Name: unchanged values are skipped, otherwise mark modified, set
                // the name-check flag and refresh the preview.
                if (this._model.SiteConfiguration.AdditionalInfo != value)
                {
                    this._model.SiteConfiguration.AdditionalInfo = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("AdditionalInfo");
                    this.ShowPreview();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PracticeStreet
        /// Description : Street
        /// </summary>
        public string Street
        {
            get
            {
                return this._model.SiteConfiguration?.Street;
            }

            set
            {
                // Like every address field here, a change also sets _hasSiteNameChanges, so
                // editing only the street makes an empty Name count as invalid in the indexer.
                if (this._model.SiteConfiguration.Street != value)
                {
                    this._model.SiteConfiguration.Street = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Street");
                    this.ShowPreview();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PracticeZip
        /// Description : ZIP
        /// </summary>
        public string Zip
        {
            get
            {
                return this._model.SiteConfiguration?.Zip;
            }

            set
            {
                if (this._model.SiteConfiguration.Zip != value)
                {
                    this._model.SiteConfiguration.Zip = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Zip");
                    this.ShowPreview();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PracticeCity
        /// Description : City
        /// </summary>
        public string City
        {
            get
            {
                return this._model.SiteConfiguration?.City;
            }

            set
            {
                if (this._model.SiteConfiguration.City != value)
                {
                    this._model.SiteConfiguration.City = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("City");
                    this.ShowPreview();
                }
            }
        }

        /// <summary>
        /// Gets or sets the PracticeCountry
        /// Description : Country
        /// </summary>
        public string Country
        {
            get
            {
                return this._model.SiteConfiguration?.Country;
            }

            set
            {
                if (this._model.SiteConfiguration.Country != value)
                {
                    this._model.SiteConfiguration.Country = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Country");
                    this.ShowPreview();
                }
            }
        }

        public string Phone
        {
            get
            {
                return this._model.SiteConfiguration?.Phone;
            }

            set
            {
                if (this._model.SiteConfiguration.Phone != value)
                {
                    this._model.SiteConfiguration.Phone = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Phone");
                    this.ShowPreview();
                }
            }
        }

        public string Fax
        {
            get
            {
                return this._model.SiteConfiguration?.Fax;
            }

            set
            {
                if (this._model.SiteConfiguration.Fax != value)
                {
                    this._model.SiteConfiguration.Fax = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Fax");
                    this.ShowPreview();
                }
            }
        }

        public string EMail
        {
            get
            {
                return this._model.SiteConfiguration?.EMail;
            }

            set
            {
                if (this._model.SiteConfiguration.EMail != value)
                {
                    this._model.SiteConfiguration.EMail = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("EMail");
                    this.ShowPreview();
                }
            }
        }

        public string WebAddress
        {
            get
            {
                return this._model.SiteConfiguration?.WebAddress;
            }

            set
            {
                if (this._model.SiteConfiguration.WebAddress != value)
                {
                    this._model.SiteConfiguration.WebAddress = value;
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("WebAddress");
                    this.ShowPreview();
                }
            }
        }

        /// <summary>
        /// The getter returns null while no site is selected. Only ShowPreview writes Format,
        /// always with the string rebuilt from the rows.
        /// </summary>
        public string Format
        {
            get
            {
                if (this._model.SiteConfiguration == null)
                {
                    return null;
                }

                // on the first call an empty format is replaced by the default format
                if (string.IsNullOrEmpty(this._model.SiteConfiguration.Format) && this._isFirstCall)
                {
                    // Written into the configuration itself, not just returned, so the formatter
                    // and later reads see the default too.
                    this._model.SiteConfiguration.Format = "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF][EMAIL]";
                }

                return this._model.SiteConfiguration.Format;
            }

            private set
            {
                // Cleared even when the value is unchanged, so after the first preview an empty
                // stored format is no longer replaced by the default.
                this._isFirstCall = false;
                if (this._model.SiteConfiguration.Format != value)
                {
                    this._model.SiteConfiguration.Format = value;
                    // Format edits do not require a restart but do enable the site-name check.
                    this.SetHasChanges(false);
                    this._hasSiteNameChanges = true;
                    RaisePropertyChanged("Format");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the given site is a FDI site.
        /// </summary>
        public bool IsFdi
        {
            get => _model.SiteConfiguration == null ? false : _model.SiteConfiguration.IsFdi;
            // Changing either flag calls SetHasChanges(true), marking the content as needing a
            // restart. Each setter also raises change notification for the other flag, so bindings
            // re-read both.
            set
            {
                if (_model.SiteConfiguration.IsFdi != value)
                {
                    _model.SiteConfiguration.IsFdi = value;
                    SetHasChanges(true);
                    RaisePropertyChanged("IsFdi");
                    RaisePropertyChanged("IsAda");
                }
            }
        }

        /// <summary>
        /// Gets or sets whether the given site is an ADA site.
        /// </summary>
        public bool IsAda
        {
            get
            {
                if (this._model.SiteConfiguration != null)
                {
                    return this._model.SiteConfiguration.IsAda;
                }

                return false;
            }

            set
            {
                // Mirrors IsFdi: restart required, and both flags are re-announced.
                if (this._model.SiteConfiguration.IsAda != value)
                {
                    this._model.SiteConfiguration.IsAda = value;
                    this.SetHasChanges(true);
                    this.RaisePropertyChanged("IsAda");
                    this.RaisePropertyChanged("IsFdi");
                }
            }
        }

        /// <summary>
        /// Gets the BitmapSource from the settings model with a bitmapsource
        /// Decides if the logo is the saved store logo or the logo that the user selected
        /// Description : The Logo
        /// </summary>
        public BitmapSource Logo
        {
            // Prefers the transient logo chosen in AddLogo over the logo stored on the
            // configuration. The stream is rewound before each decode because reading starts at
            // its current position. A stream that can no longer be read falls back to the last
            // decoded bitmap. Any exception is written to the console and the getter returns null.
            get
            {
                try
                {
                    if (_model.TransientLogo != null)
                    {
                        // If we load from stream, never keep the stream open, otherwise we don't know when to close it.
                        if (_model.TransientLogo.CanRead)
                        {
                            _model.TransientLogo.Position = 0;
                            _logo = _model.TransientLogo.LoadBitmapImageWithoutClosingStream();
                            return _logo;
                        }
                        else
                        {
                            return _logo;
                        }
                    }
                    else
                    {
                        // Without a transient logo the cached bitmap is not used; a missing
                        // configuration logo returns null.
                        BitmapSource b = _model.SiteConfiguration?.Logo;
                        if (b != null)
                        {
                            _logo = (BitmapSource)_model.SiteConfiguration.Logo;
                            return _logo;
                        }
                    }
                }
                catch (Exception ex)
                {
                    Console.WriteLine(ex.Message);
                }

                return null;
            }
        }

        /// <summary>
        /// Indicates if the ui controls are enabled - based on whether a site has been selected
        /// </summary>
        public bool EnableControls => this._model.SiteConfiguration != null ? true : false;

        /// <summary>
        /// Gets the GlobalErrorString
        /// Description : Always empty
        /// </summary>
        public string GlobalErrorString
        {
            get
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets or sets the GlobalInfoString
        /// Description : Used for info messages on this ViewModel or underlying models affecting the whole site node
        /// </summary>
        public string GlobalInfoString
        {
            get
            {
                return _globalInfoString;
            }

            // Raises change notification on every assignment, even when the value is equal.
            set
            {
                _globalInfoString = value;
                this.RaisePropertyChanged("GlobalInfoString");
            }
        }

        /// <summary>
        /// Private setters: only ShowPreview assigns the preview rows, notifying the view each
        /// time.
        /// </summary>
        public string PreviewRow0
        {
            get
            {
                return this._previewRow0;
            }
            private set
            {
                this._previewRow0 = value;
                RaisePropertyChanged(nameof(this.PreviewRow0));
            }
        }

        public string PreviewRow1
        {
            get
            {
                return this._previewRow1;

            }
            private set
            {
                this._previewRow1 = value;
                RaisePropertyChanged(nameof(this.PreviewRow1));
            }
        }

        public string PreviewRow2
        {
            get
            {
                return this._previewRow2;
            }
            private set
            {
                this._previewRow2 = value;
                RaisePropertyChanged(nameof(this.PreviewRow2));
            }
        }

        public string PreviewRow3
        {
            get
            {
                return this._previewRow3;
            }
            private set
            {
                this._previewRow3 = value;
                RaisePropertyChanged(nameof(this.PreviewRow3));
            }
        }

        /// <summary>
        /// Size choices are strings, while the FontSizeHeaderRow properties are doubles.
        /// </summary>
        public List<string> AvailableFontSizes { get; }

        /// <summary>
        /// Gets or sets FontSizeHeaderRow0
        /// Description : Font Size that is appied to the Row 0 printing component content while printing
        /// </summary>
        public double FontSizeHeaderRow0
        {
            get
            {
                // With no site selected, row 0 reports 12 and rows 1 to 3 report 10.
                return this._model.SiteConfiguration?.FontSizeHeaderRow0 ?? 12;
            }

            set
            {
                // A font size change marks the content modified but neither refreshes the preview
                // nor touches name validation.
                if (this._model.SiteConfiguration.FontSizeHeaderRow0 != value)
                {
                    this._model.SiteConfiguration.FontSizeHeaderRow0 = value;
                    this.SetHasChanges(false);
                    RaisePropertyChanged("FontSizeHeaderRow0");
                }
            }
        }

        /// <summary>
        /// Gets or sets FontSizeHeaderRow1
        /// Description : Font Size that is appied to the Row 1 printing component content while printing
        /// </summary>
        public double FontSizeHeaderRow1
        {
            get
            {
                return this._model.SiteConfiguration?.FontSizeHeaderRow1 ?? 10;
            }

            set
            {
                if (this._model.SiteConfiguration.FontSizeHeaderRow1 != value)
                {
                    this._model.SiteConfiguration.FontSizeHeaderRow1 = value;
                    this.SetHasChanges(false);
                    RaisePropertyChanged("FontSizeHeaderRow1");
                }
            }
        }

        /// <summary>
        /// Gets or sets FontSizeHeaderRow2
        /// Description : Font Size that is appied to the Row 2 printing component content while printing
        /// </summary>
        public double FontSizeHeaderRow2
        {
            get
            {
                return this._model.SiteConfiguration?.FontSizeHeaderRow2 ?? 10;
            }

            set
            {
                if (this._model.SiteConfiguration.FontSizeHeaderRow2 != value)
                {
                    this._model.SiteConfiguration.FontSizeHeaderRow2 = value;
                    this.SetHasChanges(false);
                    RaisePropertyChanged("FontSizeHeaderRow2");
                }
            }
        }

        /// <summary>
        /// Gets or sets FontSizeHeaderRow3
        /// Description : Font Size that is appied to the Row 3 printing component content while printing
        /// </summary>
        public double FontSizeHeaderRow3
        {
            get
            {
                return this._model.SiteConfiguration?.FontSizeHeaderRow3 ?? 10;
            }

            set
            {
                if (this._model.SiteConfiguration.FontSizeHeaderRow3 != value)
                {
                    this._model.SiteConfiguration.FontSizeHeaderRow3 = value;
                    this.SetHasChanges(false);
                    RaisePropertyChanged("FontSizeHeaderRow3");
                }
            }
        }

        /// <summary>
        /// IDataErrorInfo's object-level error; always empty.
        /// </summary>
        public string Error
        {
            get { return string.Empty; }
        }

        public int ContextMenuPosition { get; set; } = 0;

        /// <summary>
        /// Implements Indexer
        /// </summary>
        /// <param name="columnName">Property Name</param>
        /// <returns>Validation Error Message</returns>
        public string this[string columnName]
        {
            // Called for each bound property that is validated, and only after some change has
            // been made. Name gets a message when it is blank after an address or format edit.
            // Format gets one when the bracket or token check fails. Whatever columnName is, the
            // getter also computes overall validity and copies it into the model's validation
            // error.
            get
            {
                string result = string.Empty;
                if (this._hasChanges && this._hasSiteNameChanges && columnName == "Name")
                {
                    if (string.IsNullOrWhiteSpace(this.Name))
                    {
                        result = Resources.Properties.Resources.SiteNameError;
                    }
                }

                if (this._hasChanges && columnName == "Format")
                {
                    if (!this.IsValidFormat())
                    {
                        result = Resources.Properties.Resources.FormatError;
                    }
                }

                // Querying another property while Name is blank re-raises Name, so its error
                // display refreshes as well.
                bool hasSiteNameError = this._hasSiteNameChanges && string.IsNullOrWhiteSpace(this.Name);
                if (hasSiteNameError && columnName != "Name")
                {
                    this.RaisePropertyChanged("Name");
                }

                // IsValidFormat also writes the model's error text, so this call updates the model
                // on every query.
                bool isValid = !hasSiteNameError && this.IsValidFormat();
                // The model changes only when the computed validity disagrees with
                // Content.IsValid, and a name error takes precedence over a format error.
                // CommandManager.InvalidateRequerySuggested then makes commands re-check
                // CanExecute.
                if (!isValid && this._model.Content.IsValid)
                {
                    this._model.Content.ValidationError = hasSiteNameError ? Resources.Properties.Resources.SiteNameError : Resources.Properties.Resources.FormatError;
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }
                else if (isValid && !this._model.Content.IsValid)
                {
                    this._model.Content.ValidationError = string.Empty;
                    System.Windows.Input.CommandManager.InvalidateRequerySuggested();
                }

                return result;
            }
        }

        /// <summary>
        /// Marks the model content as modified on every call. IsRestartRequired is sticky: once a
        /// flag edit sets it true, later calls with false leave it true. The first call also sets
        /// _hasChanges, which lets the indexer return its messages.
        /// </summary>
        private void SetHasChanges(bool isRestartRequired)
        {
            this._model.Content.IsModified = true;
            if (!this._model.Content.IsRestartRequired)
            {
                this._model.Content.IsRestartRequired = isRestartRequired;
            }

            if (!this._hasChanges)
            {
                this._hasChanges = true;
                this.RaisePropertyChanged(string.Empty); // Raising property changed without specifying what propertyname changed will raise INotifyDataError validation to re-read all validation messages
            }
        }

    }
}
