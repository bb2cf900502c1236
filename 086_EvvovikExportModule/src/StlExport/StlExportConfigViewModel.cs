/*
 * Holds the user's choices for exporting to STL: whether to anonymize, the target directory, and
 * binary versus ASCII output. These choices are exposed as bindable properties and can also be
 * read or loaded all at once through StlExportConfiguration. Each property setter first calls the
 * modified callback supplied by the owner and then raises a change notification. Validation runs
 * through IDataErrorInfo, where only the export directory is checked and each result is also
 * handed to the owner's error callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using Evvovik.ExportModule.ExportItemChooser;
using Evvovik.ExportModule.Util;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Tools.Types;

namespace Evvovik.ExportModule.StlExport
{
    public class StlExportConfigViewModel : NotifyPropertyChangedBase, IDataErrorInfo, IExportOptionsViewModel
    {

        private readonly Action _modified;
        private readonly Action<string> _setError;

        private readonly CodecFileFormat _asciiStlCodec;
        private readonly CodecFileFormat _binaryStlCodec;

        private readonly IList<CodecFileFormat> _stlCodecs;

        private bool _anonymize;
        private string _exportDirectory;
        private CodecFileFormat _selectedExportFormat;
        private readonly IOwsUICommand _chooseExportDirectoryCommand;

        public StlExportConfigViewModel(Action modified,Action<string> setError)
        {
            _exportDirectory = string.Empty;
            _modified = modified;
            _setError = setError;

            _chooseExportDirectoryCommand = new OwsUICommand(ChooseExportDirectory);

            // Both formats share the ".stl" extension, so the chosen format is told apart only by
            // comparing against these two fields, not by its extension.
            _binaryStlCodec = new CodecFileFormat(new Guid("0E4EEE25-2618-487C-B07D-908312064C1B"), "Binary STL", ".stl");
            _asciiStlCodec = new CodecFileFormat(new Guid("6705F80F-3DE5-4279-8D0A-2A77BBAB20D2"), "ASCII STL", ".stl");

            // The order here is the order in which ExportFormats offers the formats, with binary
            // first.
            _stlCodecs = new[] { _binaryStlCodec,_asciiStlCodec };
        }

        public string ExportErrors => ValidationHelpers.ValidateExportDirectory(ExportDirectory);

        public string Error => string.Empty;

        public StlExportConfiguration StlExportConfiguration
        {
            // The format choice collapses to one flag, so any selection other than the binary
            // codec gives AsciiStl true.
            get => new StlExportConfiguration
            {
                Anonymize = _anonymize,
                ExportDirectory = _exportDirectory,
                AsciiStl = !IsBinaryStlSelected,
                
            };
            // This goes through the public setters, so loading a configuration calls the modified
            // callback three times and raises three notifications.
            set
            {
                Anonymize = value.Anonymize;
                ExportDirectory = value.ExportDirectory;
                SelectedExportFormat = value.AsciiStl ? _asciiStlCodec : _binaryStlCodec;
            }
        }

        public bool Anonymize
        {
            get => _anonymize;
            set
            {
                _anonymize = value;
                _modified();
                RaisePropertyChanged(nameof(Anonymize));
            }
        }

        internal bool IsBinaryStlSelected => SelectedExportFormat == _binaryStlCodec;

        public IList<CodecFileFormat> ExportFormats => _stlCodecs;

        public CodecFileFormat SelectedExportFormat
        {
            get => _selectedExportFormat;
            set
            {
                _selectedExportFormat = value;
                _modified();
                RaisePropertyChanged(nameof(SelectedExportFormat));
            }
        }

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

        public IOwsUICommand ChooseExportDirectoryCommand => _chooseExportDirectoryCommand;

        /// <summary>
        /// Binding asks for an error per property name. A query for any column other than
        /// ExportDirectory returns empty and still passes that empty string to the error callback.
        /// </summary>
        public string this[string columnName]
        {
            get
            {
                var result = string.Empty;
                if (columnName == "ExportDirectory")
                {
                    var res = ValidationHelpers.ValidateExportDirectory(ExportDirectory);
                    // A null from the check counts as no error and becomes an empty string.
                    result = res ?? string.Empty;
                }
                _setError(result);
                return result;
            }
        }

        private void ChooseExportDirectory()
        {
            // The current directory is passed in as the starting point, and assigning through the
            // property fires the modified callback and the change notification.
            ExportDirectory = ValidationHelpers.ChooseExportDirectory(ExportDirectory);
        }

    }
}
