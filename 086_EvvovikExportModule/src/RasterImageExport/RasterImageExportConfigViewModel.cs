using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.Util;

namespace Evvovik.ExportModule.RasterImageExport
{
    /// <summary>
    /// View-Model für RasterImageExportConfiguration.
    /// </summary>
    public class RasterImageExportConfigViewModel : NotifyPropertyChangedBase, IDataErrorInfo, IExportOptionsViewModel
    {
        private readonly Export2DLocator _export2DLocator;
        private readonly Action _modified;
        private readonly Action<string> _setError;

        private bool _anonymize;
        /// <summary>
        /// Stays null until a configuration is assigned, so reading RasterImageExportConfiguration
        /// before then fails.
        /// </summary>
        private CodecFileFormat _exportFormat = null;

        private string _exportDirectory = string.Empty;
        private readonly IOwsUICommand _chooseExportDirectoryCommand;

        /// <summary>
        /// Initialize.
        /// </summary>
        public RasterImageExportConfigViewModel(Export2DLocator export2DLocator, Action modified, Action<string> setError)
        {
            _export2DLocator = export2DLocator;
            _modified = modified;
            _setError = setError;
            _chooseExportDirectoryCommand = new OwsUICommand(ChooseExportDirectory);
        }

        /// <summary>
        /// Error im Bezug auf Exportpfad.
        /// </summary>
        public string ExportErrors
        {
            get
            {
                // Reading this property raises a change for ExportDirectory, so the binding
                // re-queries that property's validation and the error display stays in step with
                // the path.
                RaisePropertyChanged(nameof(ExportDirectory));
                return ValidationHelpers.ValidateExportDirectory(ExportDirectory);
            }
        }

        /// <summary>
        /// Error in der Konfiguration.
        /// </summary>
        public string Error => string.Empty; 

        /// <summary>
        /// Konfiguration für RasterImageExport.
        /// Setter: Initialisiert den ViewModel mit einem Konfigurations-Objekt.
        /// </summary>
        public RasterImageExportConfiguration RasterImageExportConfiguration
        {
            // Builds a fresh record on each read from the current view-model state;
            // SelectedExportFormat must be set first, because its Key is read here.
            get
            {
                var newConfig = new RasterImageExportConfiguration
                {
                    Anonymize = Anonymize,
                    ExportDirectory = ExportDirectory,
                    ExportFormatGuid = SelectedExportFormat.Key
                };
                return newConfig;
            }
            // Each assignment below goes through a property setter, so loading a configuration
            // calls the modified callback three times.
            set
            {
                Anonymize = value.Anonymize;
                ExportDirectory = value.ExportDirectory;
                var exportFormats = _export2DLocator.ExportFormats;
                // If the stored format GUID matches no available format, the first available one
                // is used; First throws when the locator offers no formats, and SingleOrDefault
                // throws if two formats share the key.
                SelectedExportFormat = exportFormats.SingleOrDefault(format => format.Key == value.ExportFormatGuid) 
                    ?? exportFormats.First();
            }
        }

        /// <summary>
        /// Daten-Anonymisierung beim Export.
        /// </summary>
        public bool Anonymize
        {
            get => _anonymize;
            set
            {
                _anonymize = value;
                // The modified callback runs on every assignment, even when the value is
                // unchanged.
                _modified();
                RaisePropertyChanged(nameof(Anonymize));
            }
        }

        /// <summary>
        /// Available Formats.
        /// </summary>
        public IList<CodecFileFormat> ExportFormats
        {
            get => _export2DLocator.ExportFormats;
        }

        /// <summary>
        /// Chosen Format.
        /// </summary>
        public CodecFileFormat SelectedExportFormat
        {
            get => _exportFormat;
            set
            {
                _exportFormat = value;
                _modified();
                RaisePropertyChanged(nameof(SelectedExportFormat));
            }
        }

        /// <summary>
        /// Pfad zum Exportordner.
        /// </summary>
        public string ExportDirectory
        {
            get => _exportDirectory;
            set
            {
                _exportDirectory = value;
                _modified();
                RaisePropertyChanged(nameof(ExportDirectory));
            }
        }

        /// <summary>
        /// Kommando, das den Dialog zum Auswählen des Exportordners öffnet.
        /// </summary>
        public IOwsUICommand ChooseExportDirectoryCommand => _chooseExportDirectoryCommand;

        /// <summary>
        ///     Provides the error message for the property with the given name.
        /// </summary>
        /// <param name="columnName">The name of the property whose error message to get.</param>
        /// <returns>The error message for the property. The default is an empty string ("").</returns>
        public string this[string columnName]
        {
            get
            {
                var error = string.Empty;

                switch (columnName)
                {
                    case nameof(ExportDirectory):
                        // A null validation result is turned into an empty string, meaning no
                        // error for the binding.
                        error = ValidationHelpers.ValidateExportDirectory(ExportDirectory) ?? string.Empty;
                        break;
                }

                // Every indexer query reports its result to the owner, including an empty string
                // for other columns, which overwrites any earlier directory error with empty.
                _setError(error);
                return error;
            }
        }

        private void ChooseExportDirectory()
        {
            // The current path is handed to the chooser, and its result is assigned
            // unconditionally, marking the view-model as modified.
            ExportDirectory = ValidationHelpers.ChooseExportDirectory(ExportDirectory);
        }
    }
}
