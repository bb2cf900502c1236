/*
 * Backs the editor for a practice's site settings. It exposes the address fields, the IsFdi and
 * IsAda flags, a logo and four header font sizes over an ISiteSettingsConfigModel, and lets the
 * header layout be arranged as four rows of placeholder components. Assigning Model resets change
 * tracking and parses the stored format string (rows split by [CRLF], items by spaces) into
 * Row0–Row3. From then on the rows are the source of the format: row changes and address edits
 * call ShowPreview, which rebuilds the format from the rows, writes it back to the configuration
 * and renders four preview strings through SiteFormatter. Edits go through SetHasChanges, and the
 * indexer validates name and format and mirrors the result into Model.Content.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Windows.Input;
using System.Windows.Media.Imaging;
using JetBrains.Annotations;
using Microsoft.Win32;
using VelnoLin.Business.SiteManagement;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using Evvovik.Presentation.SiteManagement.Contracts;
using Evvovik.Business.SiteManagement.Contracts;
using Resources = Evvovik.SiteManagement.Resources.Properties.Resources;
using CommonResources = Evvovik.Sidexis.Common.Resources.Properties.Resources;

namespace Evvovik.Presentation.SiteManagement
{
    /// <summary>
    /// View model for editing the site settings and the header layout of the practice.
    /// </summary>
    /// <seealso cref="VelnoLin.Presentation.Common.ViewModelBase" />
    public class SiteSettingsConfigViewModel : VelnoLin.Presentation.Common.ViewModelBase, ISiteSettingsConfigViewModel
    {
        #region Fields

        /// <summary>
        /// Sizes offered to the header-row pickers as strings from 7 to 16; the FontSizeHeaderRow
        /// properties themselves hold doubles.
        /// </summary>
        private readonly List<string> _availableFontSizes;
        private IOwsUICommand _addLogoCommand;
        private IOwsUICommand _deleteLogoCommand;
        private IOwsUICommand _previewCommand;
        private ObservableCollection<string> _previewPracticeData;
        private ISiteSettingsConfigModel _model;
        /// <summary>
        /// Last bitmap decoded or taken by the Logo getter; returned again when the transient
        /// stream exists but can no longer be read.
        /// </summary>
        private BitmapSource _logo;
        /// <summary>
        /// Gates the one-time normalisation in the Format getter; set only in the constructor, so a
        /// later Model assignment is not normalised again.
        /// </summary>
        private bool _isFirstCall;
        /// <summary>
        /// Set by the first edit after a Model assignment; until then the indexer reports no
        /// errors, and SetHasChanges raises its full refresh only on the false-to-true step.
        /// </summary>
        private bool _hasChanges;
        /// <summary>
        /// Set by every address setter and by the Format setter, not only by Name; the indexer
        /// flags a blank name only after one of these edits.
        /// </summary>
        private bool _hasSiteNameChanges;
        private ObservableCollection<HeaderInfoComponent> _headerBaseComponents;
        private string _globalInfoString;
        private string _previewRow0;
        private string _previewRow1;
        private string _previewRow3;
        private string _previewRow2;
        #endregion

        #region Constructor

        /// <summary>
        /// Constructor.
        /// </summary>
        [UsedImplicitly]
        public SiteSettingsConfigViewModel()
        {
            _previewPracticeData = new ObservableCollection<string>();
            InitializeHeaderInfoBaseComponents();
            // Gives bindings four empty rows before any Model exists; the Model setter replaces
            // all four.
            InitializeData();
            _availableFontSizes = new List<string> { "7", "8", "9", "10", "11", "12", "14", "16" };
            _isFirstCall = true;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the model.
        /// </summary>
        public ISiteSettingsConfigModel Model
        {
            get => _model;
            set
            {
                // Clears tracking left over from a previous model before the new rows are built,
                // so the indexer stays silent until the next edit.
                _hasSiteNameChanges = false;
                _hasChanges = false;
                _model = value;
                // Reads Format, which normalises the stored string on its first read, and replaces
                // Row0–Row3 with collections parsed from it; the parse splits the Format result,
                // so Model.SiteConfiguration must be set.
                InitializeHeaderInfoRows();
                // Runs after the rows exist because ShowPreview rebuilds the format from them; if
                // the rebuilt string differs from the stored one, e.g. "[NAME]" becomes
                // "[NAME][CRLF][CRLF][CRLF]", the Format setter marks the content modified.
                ShowPreview();
            }
        }
        
        /// <summary>
        /// The four header lines from top to bottom; BuildFormatString turns them back into the
        /// format string.
        /// </summary>
        public ObservableCollection<HeaderInfoComponent> Row0 { get; set; }
        public ObservableCollection<HeaderInfoComponent> Row1 { get; set; }
        public ObservableCollection<HeaderInfoComponent> Row2 { get; set; }
        public ObservableCollection<HeaderInfoComponent> Row3 { get; set; }
        /// <summary>
        /// The palette of ten known placeholders; row parsing takes display texts from here.
        /// </summary>
        public ObservableCollection<HeaderInfoComponent> HeaderBaseComponents {
            get => _headerBaseComponents;
            private set => _headerBaseComponents = value;
        }

        /// <summary>
        /// Aktualisiert die Vorschau.
        /// </summary>
        /// <value>Updates Preview.</value>
        public IOwsUICommand PreviewCommand => _previewCommand ?? (_previewCommand = new OwsUICommand(o => ShowPreview(), o => IsPreviewValid()));
        /// <summary>
        /// Hinzufügen eines Logos.
        /// </summary>
        /// <value>Adds a logo.</value>
        public IOwsUICommand AddLogoCommand => _addLogoCommand ?? (_addLogoCommand = new OwsUICommand(o => AddLogo(), o => true));
        /// <summary>
        /// Vorschaudaten der Praxis.
        /// </summary>
        /// <value>The preview data of the practice.</value>
        public ObservableCollection<string> PreviewPracticeData => _previewPracticeData;
        /// <summary>
        /// Löschen des aktuellen Logos.
        /// </summary>
        /// <value>Deletes the current logo.</value>
        public IOwsUICommand DeleteLogoCommand => _deleteLogoCommand ?? (_deleteLogoCommand = new OwsUICommand(o => DeleteLogo(), o => CanDeleteLogo()));
        /// <summary>
        /// Name der Praxis
        /// </summary>
        /// <value>The practice name.</value>
        public string Name
        {
            // Returns null while no configuration is loaded.
            get => Model.SiteConfiguration?.Name;
            set
            {
                // An unchanged value returns early, so re-binding the same text neither marks the
                // content modified nor rebuilds the preview.
                if (Model.SiteConfiguration.Name == value)
                {
                    return;
                }

                Model.SiteConfiguration.Name = value;
                // Address edits never request a restart; the same sequence of change flag,
                // name-edit flag, notification and preview refresh repeats in every address setter
                // below.
                SetHasChanges(false);
                // Enables the blank-name check in the indexer.
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                // Re-renders the preview rows so SiteFormatter's output reflects the new value.
                ShowPreview();
            }
        }
        /// <summary>
        /// Zusatzinformationen
        /// </summary>
        /// <value>Gets or sets the additional info.</value>
        public string AdditionalInfo
        {
            get => Model.SiteConfiguration?.AdditionalInfo;
            set
            {
                if (Model.SiteConfiguration.AdditionalInfo == value)
                {
                    return;
                }

                Model.SiteConfiguration.AdditionalInfo = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Straße
        /// </summary>
        /// <value>Gets or sets the street.</value>
        public string Street
        {
            get => Model.SiteConfiguration?.Street;
            set
            {
                if (Model.SiteConfiguration.Street == value)
                {
                    return;
                }

                Model.SiteConfiguration.Street = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Postleitzahl
        /// </summary>
        /// <value>Gets or sets the zip.</value>
        public string Zip
        {
            get => Model.SiteConfiguration?.Zip;
            set
            {
                if (Model.SiteConfiguration.Zip == value)
                {
                    return;
                }

                Model.SiteConfiguration.Zip = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Stadt
        /// </summary>
        /// <value>Gets or sets the city.</value>
        public string City
        {
            get => Model.SiteConfiguration?.City;
            set
            {
                if (Model.SiteConfiguration.City == value)
                {
                    return;
                }

                Model.SiteConfiguration.City = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Land
        /// </summary>
        /// <value>Gets or sets the country.</value>
        public string Country
        {
            get => Model.SiteConfiguration?.Country;
            set
            {
                if (Model.SiteConfiguration.Country == value)
                {
                    return;
                }

                Model.SiteConfiguration.Country = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Telefon
        /// </summary>
        /// <value>Gets or sets the phone.</value>
        public string Phone
        {
            get => Model.SiteConfiguration?.Phone;
            set
            {
                if (Model.SiteConfiguration.Phone == value)
                {
                    return;
                }

                Model.SiteConfiguration.Phone = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Telefax
        /// </summary>
        /// <value>Gets or sets the fax.</value>
        public string Fax
        {
            get => Model.SiteConfiguration?.Fax;
            set
            {
                if (Model.SiteConfiguration.Fax == value)
                {
                    return;
                }

                Model.SiteConfiguration.Fax = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// E-Mail
        /// </summary>
        /// <value>Gets or sets the e mail.</value>
        public string EMail
        {
            get => Model.SiteConfiguration?.EMail;
            set
            {
                if (Model.SiteConfiguration.EMail == value)
                {
                    return;
                }

                Model.SiteConfiguration.EMail = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Gets or sets the web address.
        /// </summary>
        /// <value>
        /// The web address.
        /// </value>
        public string WebAddress
        {
            get => Model.SiteConfiguration?.WebAddress;
            set
            {
                if (Model.SiteConfiguration.WebAddress == value)
                {
                    return;
                }

                Model.SiteConfiguration.WebAddress = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                RaisePropertyChanged();
                ShowPreview();
            }
        }
        /// <summary>
        /// Format
        /// </summary>
        /// <value>Gets or sets the format.</value>
        public string Format
        {
            get
            {
                // Without a configuration there is nothing to normalise and the getter yields
                // null.
                if (Model.SiteConfiguration != null)
                {
                    // Normalises the stored format once per view model instance, before the rows
                    // are parsed from it.
                    if (_isFirstCall)
                    {
                        if (!string.IsNullOrEmpty(Model.SiteConfiguration.Format))
                        {
                            // Matches each bracketed token together with at most one whitespace
                            // character on either side; text outside brackets is not matched and
                            // is dropped from the rebuilt string.
                            var regex = new Regex(@"\s?\[.*?\]\s?");
                            var match = regex.Matches(Model.SiteConfiguration.Format);
                            var sb = new StringBuilder();

                            foreach (Match m in match)
                            {
                                // Adds a space after a token ending in "]" that is followed by
                                // another token other than [CRLF], so "[ZIP][CITY]" becomes "[ZIP]
                                // [CITY]" and later splits into two row items. A token already
                                // carrying trailing whitespace, "[ZIP] ", fails the EndsWith test
                                // and is kept unchanged; the last match's NextMatch has an empty
                                // value, so nothing follows it.
                                if (m.Value != "[CRLF]" && m.Value.EndsWith("]") && m.NextMatch().Value != "[CRLF]" && !string.IsNullOrEmpty(m.NextMatch().Value))
                                {
                                    sb.Append(m.Value + " ");
                                }
                                else
                                {
                                    sb.Append(m.Value);
                                }
                            }

                            // Goes through the private setter, so a normalisation that changes the
                            // stored string marks the content modified and enables the blank-name
                            // check.
                            Format = sb.ToString();
                        }
                        else
                        {
                            // Default layout when no format is stored: four rows holding name,
                            // street, zip with city, and e-mail.
                            Format = "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF][EMAIL]";

                        }
                        // Reached only with a configuration present, so a read before one is
                        // loaded leaves normalisation pending.
                        _isFirstCall = false;
                    }

                    return Model.SiteConfiguration.Format;
                }

                return null;

            }
            private set
            {

                if (Model.SiteConfiguration.Format == value)
                {
                    return;
                }

                Model.SiteConfiguration.Format = value;
                SetHasChanges(false);
                _hasSiteNameChanges = true;
                // Unlike the address setters this does not call ShowPreview, which itself assigns
                // Format through this setter.
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// FDI
        /// </summary>
        /// <value><c>true</c> if this instance is fdi; otherwise, <c>false</c>.</value>
        public bool IsFdi
        {
            // Reads as false while no configuration is loaded.
            get => Model.SiteConfiguration != null && Model.SiteConfiguration.IsFdi;
            set
            {
                if (Model.SiteConfiguration.IsFdi == value)
                {
                    return;
                }

                Model.SiteConfiguration.IsFdi = value;
                // Changing either flag requests a restart through SetHasChanges(true);
                // SetHasChanges never clears that request again.
                SetHasChanges(true);
                RaisePropertyChanged();
                // Notifies the other flag too, so bindings to both re-read the model after either
                // one changes.
                RaisePropertyChanged(nameof(IsAda));
            }
        }
        /// <summary>
        /// Gets a value indicating whether this instance is ada.
        /// </summary>
        /// <value><c>true</c> if this instance is ada; otherwise, <c>false</c>.</value>
        public bool IsAda
        {
            get => Model.SiteConfiguration != null && Model.SiteConfiguration.IsAda;
            set
            {
                if (Model.SiteConfiguration.IsAda == value)
                {
                    return;
                }

                Model.SiteConfiguration.IsAda = value;
                SetHasChanges(true);
                RaisePropertyChanged();
                RaisePropertyChanged(nameof(IsFdi));
            }
        }

        /// <summary>
        /// Gets the upload logo.
        /// </summary>
        /// <value>The upload logo.</value>
        public BitmapSource Logo
        {
            get
            {
                try
                {
                    // A freshly selected logo in TransientLogo takes precedence over the one
                    // stored in the configuration.
                    if (Model.TransientLogo != null)
                    {
                        // read logo from the stream if it has recently been selected
                        if (Model.TransientLogo.CanRead)
                        {
                            // we need to start reading at the first byte
                            Model.TransientLogo.Position = 0;
                            // The stream stays open, so later reads such as the next CanDeleteLogo
                            // query can rewind and decode it again.
                            _logo = Model.TransientLogo.LoadBitmapImageWithoutClosingStream();
                        }

                        // If the stream is no longer readable, the bitmap decoded earlier, or
                        // null, is returned.
                        return _logo;
                    }

                    if (Model.SiteConfiguration?.Logo != null)
                    {
                        _logo = Model.SiteConfiguration.Logo;
                        return _logo;
                    }
                }
                catch (Exception ex)
                {
                    // A decoding failure is only written to the console and the getter falls
                    // through to null, so a broken image shows as no logo.
                    Console.WriteLine(ex.Message);
                }

                return null;

            }

        }
        /// <summary>
        /// Editing is possible only once the model holds a site configuration.
        /// </summary>
        public bool EnableControls
        {
            get => Model.SiteConfiguration != null;
        }
        /// <summary>
        /// Always empty; errors are reported per property through the indexer.
        /// </summary>
        public string GlobalErrorString => string.Empty;
        public string GlobalInfoString {
            get => _globalInfoString;
            set
            {
                _globalInfoString = value;
                RaisePropertyChanged();
            }
        }
        /// <summary>
        /// Assigned only by ShowPreview and ClearRows.
        /// </summary>
        public string PreviewRow0 {
            get => _previewRow0;
            private set
            {
                _previewRow0 = value;
                RaisePropertyChanged();
            }
        }
        public string PreviewRow1 {
            get => _previewRow1;
            private set
            {
                _previewRow1 = value;
                RaisePropertyChanged();
            }
        }
        public string PreviewRow2 {
            get => _previewRow2;
            private set
            {
                _previewRow2 = value;
                RaisePropertyChanged();
            }
        }
        public string PreviewRow3 {
            get => _previewRow3;
            private set
            {
                _previewRow3 = value;
                RaisePropertyChanged();
            }
        }
        public List<string> AvailableFontSizes => _availableFontSizes;

        public double FontSizeHeaderRow0
        {
            // Falls back to 12 for the first row and 10 for the others without a configuration;
            // unlike address edits, font changes don't refresh the preview.
            get => Model.SiteConfiguration?.FontSizeHeaderRow0 ?? 12;
            set
            {
                if (Model.SiteConfiguration.FontSizeHeaderRow0 == value)
                {
                    return;
                }

                Model.SiteConfiguration.FontSizeHeaderRow0 = value;
                SetHasChanges(false);
                RaisePropertyChanged();
            }
        }

        public double FontSizeHeaderRow1
        {
            get => Model.SiteConfiguration?.FontSizeHeaderRow1 ?? 10;
            set
            {
                if (Model.SiteConfiguration.FontSizeHeaderRow1 == value)
                {
                    return;
                }

                Model.SiteConfiguration.FontSizeHeaderRow1 = value;
                SetHasChanges(false);
                RaisePropertyChanged();
            }
        }

        public double FontSizeHeaderRow2
        {
            get => Model.SiteConfiguration?.FontSizeHeaderRow2 ?? 10;
            set
            {
                if (Model.SiteConfiguration.FontSizeHeaderRow2 == value)
                {
                    return;
                }

                Model.SiteConfiguration.FontSizeHeaderRow2 = value;
                SetHasChanges(false);
                RaisePropertyChanged();
            }
        }

        public double FontSizeHeaderRow3
        {
            get => Model.SiteConfiguration?.FontSizeHeaderRow3 ?? 10;
            set
            {
                if (Model.SiteConfiguration.FontSizeHeaderRow3 == value)
                {
                    return;
                }

                Model.SiteConfiguration.FontSizeHeaderRow3 = value;
                SetHasChanges(false);
                RaisePropertyChanged();
            }
        }

        /// <summary>
        /// Gets an error message indicating what is wrong with this object.
        /// </summary>
        /// <returns>
        /// An error message indicating what is wrong with this object. The default is an empty string ("").
        /// </returns>
        public string Error => string.Empty;

        public int ContextMenuPosition { get; set; }

        /// <summary>
        ///     Gets the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName"></param>
        public string this[[NotNull] string columnName]
        {
            get
            {
                var result = string.Empty;
                // Errors are reported only after the first change since Model was assigned, so a
                // freshly opened form shows none.
                if (_hasChanges)
                {
                    // A blank name is flagged only once an address or format edit has set
                    // _hasSiteNameChanges.
                    if (_hasSiteNameChanges && columnName == nameof(Name) && string.IsNullOrWhiteSpace(Name))
                    {
                        result = Resources.SiteNameError;
                    }
                    else if (columnName == "Format" && !IsValidFormat())
                    {
                        result = Resources.FormatError;
                    }
                }
                //if name was changed once and is now empty show name error on format unvalidated
                var isSiteNameWithError = _hasSiteNameChanges && string.IsNullOrWhiteSpace(Name);
                // When another property is validated while the name is blank, the Name binding is
                // told to re-query so its error stays visible.
                if (isSiteNameWithError && columnName != nameof(Name))
                {
                    RaisePropertyChanged(nameof(Name));
                }

                // IsValidFormat is skipped when the name is in error; when it does run, it writes
                // Model.Content.ValidationError itself.
                var isFormatWithoutError = !isSiteNameWithError && IsValidFormat();
                // Writes to Model.Content only when the combined state disagrees with
                // Content.IsValid, with the name error taking priority over the format error, then
                // asks WPF to re-evaluate command CanExecute states.
                if (!isFormatWithoutError && Model.Content.IsValid)
                {
                    Model.Content.ValidationError = isSiteNameWithError ? Resources.SiteNameError : Resources.FormatError;
                    CommandManager.InvalidateRequerySuggested();
                }
                else if (isFormatWithoutError && !Model.Content.IsValid)
                {
                    Model.Content.ValidationError = string.Empty;
                    CommandManager.InvalidateRequerySuggested();
                }
                return result;
            }
        }

        #endregion

        #region private Methods
        /// <summary>
        /// Any add, remove, move or replace in a subscribed row rebuilds the format and the
        /// preview.
        /// </summary>
        private void OnCollectionPropertyChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ShowPreview();
        }

        /// <summary>
        /// Reinitializes this instance with 4 empty Cols
        /// </summary>
        private void InitializeData()
        {
            Row0 = new ObservableCollection<HeaderInfoComponent>();
            Row0.CollectionChanged += OnCollectionPropertyChanged;
            Row1 = new ObservableCollection<HeaderInfoComponent>();
            Row1.CollectionChanged += OnCollectionPropertyChanged;
            Row2 = new ObservableCollection<HeaderInfoComponent>();
            Row2.CollectionChanged += OnCollectionPropertyChanged;
            Row3 = new ObservableCollection<HeaderInfoComponent>();
            Row3.CollectionChanged += OnCollectionPropertyChanged;
        }

        private void InitializeHeaderInfoBaseComponents()
        {
            // FormatText must match a row token exactly, brackets and case included, for the row
            // item to receive the display text.
            _headerBaseComponents = new ObservableCollection<HeaderInfoComponent> {
                new HeaderInfoComponent(Resources.SiteName, "[NAME]"),
                new HeaderInfoComponent(Resources.AdditionalInfo, "[ADDNAME]"),
                new HeaderInfoComponent(Resources.Street, "[STREET]"),
                new HeaderInfoComponent(Resources.Zip, "[ZIP]"),
                new HeaderInfoComponent(Resources.City, "[CITY]"),
                new HeaderInfoComponent(Resources.Country, "[COUNTRY]"),
                new HeaderInfoComponent(Resources.Phone, "[TELEPHONE]"),
                new HeaderInfoComponent(Resources.Fax, "[FAX]"),
                new HeaderInfoComponent(Resources.Email, "[EMAIL]"),
                new HeaderInfoComponent(Resources.WebAddress, "[WEB]")
            };
        }

        private void InitializeHeaderInfoRows()
        {
            Row0 = GetHeaderInfoComponentsPerRow(0);
            Row1 = GetHeaderInfoComponentsPerRow(1);
            Row2 = GetHeaderInfoComponentsPerRow(2);
            Row3 = GetHeaderInfoComponentsPerRow(3);
        }

        private ObservableCollection<HeaderInfoComponent> GetHeaderInfoComponentsPerRow(int rowId)
        {
            var entries = new List<string>();
            var cols = new ObservableCollection<HeaderInfoComponent>();
            // Only four rows exist, matching the four segments produced by the three [CRLF]
            // separators that BuildFormatString writes.
            if (rowId < 0 || rowId > 3)
            {
                throw new IndexOutOfRangeException("SiteManagement - RowId must be between 0 and 3.");
            }
            // E.g. "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF][EMAIL]" splits into "[NAME]",
            // "[STREET]", "[ZIP] [CITY]" and "[EMAIL]".
            var formatParts = Format.Split(new[] { "[CRLF]" }, StringSplitOptions.None);
            // A format with fewer than rowId + 1 segments leaves this row empty.
            if (formatParts.Length <= rowId || formatParts[rowId] == null)
            {
                return cols;
            }
            // Items are split on single spaces; double spaces leave empty tokens, which are
            // skipped below, while "[NAME][ADDNAME]" with no space stays one token.
            if(formatParts[rowId].Contains(" "))
            {
                var splitRows = formatParts[rowId].Split(' ');
                entries.AddRange(splitRows);
            }
            else
            {
                entries.Add(formatParts[rowId]);
            }
            foreach (var entry in entries)
            {
                if(string.IsNullOrWhiteSpace(entry))
                {
                    continue;
                }
                // Known placeholders become new components carrying the palette's display text;
                // any other token, including a differently cased "[name]", becomes a component
                // built from the raw token.
                var basisTemplate = HeaderBaseComponents.FirstOrDefault(x => x.FormatText == entry);

                cols.Add(basisTemplate!=null
                    ? new HeaderInfoComponent(basisTemplate.DisplayText, entry)
                    : new HeaderInfoComponent(entry));
                
            }
            // Subscribes so edits to this row refresh the preview.
            cols.CollectionChanged += OnCollectionPropertyChanged;
            return cols;
        }



        /// <summary>
        /// Inverse of the row parse: FormatText values are joined by single spaces and rows by
        /// [CRLF], with three separators even for empty rows. E.g. rows [NAME] / [STREET] /
        /// [ZIP],[CITY] / empty give "[NAME][CRLF][STREET][CRLF][ZIP] [CITY][CRLF]".
        /// </summary>
        private string BuildFormatString()
        {
            var sb = new StringBuilder();
            
            // The count check keeps the trailing-space removal from running when nothing was
            // appended.
            if (Row0.Count > 0)
            {
                foreach (var component in Row0)
                {
                    sb.Append(component.FormatText);
                    sb.Append(" ");
                }
                sb.Remove(sb.Length - 1, 1); // remove last space;
            }
            sb.Append("[CRLF]");
            if(Row1.Count > 0)
            {
                foreach (var component in Row1)
                {
                    sb.Append(component.FormatText);
                    sb.Append(" ");
                }
                sb.Remove(sb.Length - 1, 1); // remove last space;
        }
            sb.Append("[CRLF]");
            if (Row2.Count > 0)
            {
                foreach (var component in Row2)
                {
                    sb.Append(component.FormatText);
                    sb.Append(" ");
                }
                sb.Remove(sb.Length - 1, 1); // remove last space;
            }
            sb.Append("[CRLF]");
            if (Row3.Count > 0)
            {
                foreach (var component in Row3)
                {
                    sb.Append(component.FormatText);
                    sb.Append(" ");
                }
                sb.Remove(sb.Length - 1, 1); // remove last space;
            }

            return sb.ToString();
        }



        /// <summary>
        /// Checks the number of opening brackets and closing brackets. If they are equal it returns true.
        /// </summary>
        /// <returns></returns>
        private bool IsValidFormat()
        {
            // An empty or missing format counts as valid and leaves ValidationError untouched.
            if (string.IsNullOrEmpty(Format))
            {
                return true;
            }
            var arrFomrat = Format.ToCharArray();
            var opening = 0;
            var closing = 0;

            // Only counts brackets: "[NAME][CRLF" has two openings and one closing and fails.
            foreach (var c in arrFomrat)
            {
                if (c == '[')
                {
                    opening++;
                }

                if (c == ']')
                {
                    closing++;
                }
            }
            //if the number of opening and closing brackets is equal
            //and if the entered characters between the brackets are part of the templates
            var isValid = opening == closing && !HasInvalidTemplates();
            // Every call rewrites the content's validation error, so the indexer's use of this
            // method already updates the model.
            Model.Content.ValidationError = isValid ? string.Empty : Resources.FormatError;
            return isValid;

        }

        /// <summary>
        /// Checks the format string for invalid tempaltes.
        /// </summary>
        /// <returns>true if format contains invalid templates. Otherwise false.</returns>
        private bool HasInvalidTemplates()
        {
            // Accepted names, compared after ToUpper so "[name]" passes; the palette's names plus
            // CRLF.
            var templateNames = new List<string> { "NAME", "ADDNAME", "STREET", "ZIP", "CITY", "COUNTRY", "TELEPHONE", "FAX", "EMAIL", "WEB", "CRLF" };
            // Walks the pieces between brackets while tracking the position in Format, to tell
            // bracketed names from plain text. For "[NAME] x" the pieces are "", "NAME" and " x":
            // the empty piece is not enclosed, since index 1 holds 'N'; "NAME" sits between '[' at
            // 0 and ']' at 5 and moves the index to 6; " x" starts with a space and is plain text.
            var splitStr = Format.Split(new[] { "[", "]" }, StringSplitOptions.None);
            var currentFormatStartIndex = 0;
            foreach (var element in splitStr)
            {
                // check if string element is a template by checking the surrounding brackets in the format string
                var isTemplate = Format.Length > currentFormatStartIndex + element.Length + 1 &&
                                                        Format[currentFormatStartIndex] == '[' &&
                                                        Format[currentFormatStartIndex + element.Length + 1] == ']';

                // hop over the leading opening bracket, words inside and the closing bracket when inside a template
                currentFormatStartIndex = isTemplate ? currentFormatStartIndex + element.Length + 2 : currentFormatStartIndex + element.Length;


                // The first unknown bracketed name, e.g. "[FOO]", makes the whole format invalid.
                if (isTemplate && !templateNames.Contains(element.ToUpper()))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// This method is used to add the Logo.
        /// </summary>
        private void AddLogo()
        {
            // Opens in the user's Pictures folder and offers common raster image formats.
            var openFileDialog = new OpenFileDialog
            {
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.MyPictures),
                DefaultExt = ".*",
                Filter = string.Concat(CommonResources.FileSelection_ImageFiles, "| *.jpg; *.jpeg; *.jpe; *.jfif; *.png; *.tiff; *.tif; *.bmp; *.gif")
            };

            var result = openFileDialog.ShowDialog();
            // ShowDialog returns a nullable bool; cancelling or closing leaves the model and
            // change flags untouched.
            if (result != true)
            {
                return;
            }

            var fileName = openFileDialog.FileName;            
            // Only the bare file name goes into LogoFilename; the full path is used for reading.
            var filename = Path.GetFileName(fileName);

            if (filename != null)
            {
                // The whole file is copied into memory, so the stream no longer depends on the
                // file; I/O errors are not caught here.
                var buffer = File.ReadAllBytes(fileName);
                Model.TransientLogo = new MemoryStream(buffer);
                Model.LogoFilename = filename;
            }

            SetHasChanges(false);
            // Makes bindings re-read Logo, which decodes the new stream.
            RaisePropertyChanged(nameof(Logo));
            ShowPreview();
        }
        /// <summary>
        /// Deletes the logo.
        /// </summary>
        private void DeleteLogo()
        {                        
            Model.TransientLogo = null;
            Model.LogoFilename = null; 

            //Logos are stored in two possible locations, so the initial logo must also be removed
            if (Model.SiteConfiguration != null)
            {
                Model.SiteConfiguration.Logo = null;
            }
            SetHasChanges(false);
            // Logo now returns null, so DeleteLogoCommand becomes unavailable on the next requery.
            RaisePropertyChanged(nameof(Logo));
            ShowPreview();
        }

        /// <summary>
        /// Determines whether this instance can delete logo.
        /// </summary>
        /// <returns>
        /// 	<c>true</c> if this instance can delete logo; otherwise, <c>false</c>.
        /// </returns>
        private bool CanDeleteLogo()
        {
            // Evaluated by the command's CanExecute; each call goes through the Logo getter, which
            // decodes a transient stream again.
            return Logo != null;
        }

        private bool IsPreviewValid()
        {
            // Uses SiteFormatter's own validation of the configuration, not this class's bracket
            // and name check.
            var siteFormatter = new SiteFormatter(Model.SiteConfiguration);
            return siteFormatter.IsValidFormat();
        }
      
        /// <summary>
        /// Updates the preview.
        /// </summary>
        private void ShowPreview()
        {
            
            // The rows are the source of truth: their rebuilt string overwrites the
            // configuration's format before it is rendered.
            Format = BuildFormatString();

            var practice = new SiteFormatter(Model.SiteConfiguration);

            _previewPracticeData.Clear();

            // Resets all four preview strings so rows missing from the new result show empty
            // instead of stale text.
            ClearRows();
            var previewRows = practice.ParseFormat().ToList();
            // A non-empty result is read at indices 0 to 3, so it must have at least four entries;
            // a null entry leaves its row empty.
            if(previewRows.Count >0)
            {
                if (previewRows[0] != null)
                {
                    PreviewRow0 = previewRows[0];
                }

                if (previewRows[1] != null)
                {
                    PreviewRow1 = previewRows[1];
                }

                if (previewRows[2] != null)
                {
                    PreviewRow2 = previewRows[2];
                }

                if (previewRows[3] != null)
                {
                    PreviewRow3 = previewRows[3];
                }
            }
            
        }

        private void SetHasChanges(bool isRestartRequired)
        {
            // Any edit marks the content modified.
            Model.Content.IsModified = true;

            // The restart request is sticky: a later change passing false never clears an earlier
            // true.
            if (!Model.Content.IsRestartRequired)
            {
                Model.Content.IsRestartRequired = isRestartRequired;
            }

            if (_hasChanges)
            {
                return;
            }

            _hasChanges = true;
            // An empty property name tells WPF that all properties changed, so every binding
            // re-reads, including the indexer, whose errors were suppressed until _hasChanges was
            // set.
            RaisePropertyChanged(string.Empty);
        }

        private void ClearRows()
        {
            PreviewRow0 = string.Empty;
            PreviewRow1 = string.Empty;
            PreviewRow2 = string.Empty;
            PreviewRow3 = string.Empty;
        }
        #endregion



    }
}
