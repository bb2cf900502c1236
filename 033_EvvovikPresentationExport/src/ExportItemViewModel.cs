/*
 * Wraps one exportable image view as an entry in an export list. It holds the preview bitmap and a
 * file name set from inside the assembly, and gets its display name from ExportFilenameCreator.
 * Patient returns an AnonymousPatient while the shared export options request anonymizing, and the
 * media's own patient otherwise. The constructor subscribes to changes of that option so bound
 * views re-read Patient. Items order by the ordinal string form of their view id.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Presentation.Export.Contracts;
using Evvovik.Presentation.Export.Util;
using Evvovik.Sidexis.Business.Common.Contracts.Export;

namespace Evvovik.Presentation.Export
{
    class ExportItemViewModel : ViewModelBase, IRasterImageExportItem, IComparable<ExportItemViewModel>, ISelectable
    {
        private readonly IExportOptions _exportOptions;
        private readonly INotifyPropertyChangedListener _notifyPropertyChangedListener;
        private bool _isSelected;


        private string _fileName;

        public ExportItemViewModel(ExportableImageViewInfoExt exportableImageViewInfo, System.Windows.Media.Imaging.BitmapSource previewImage,
            IExportOptions exportOptions, INotifyPropertyChangedListener notifyPropertyChangedListener)
        {
            ExportableImageViewInfo = exportableImageViewInfo;
            PreviewImage = previewImage;
            _exportOptions = exportOptions;
            _notifyPropertyChangedListener = notifyPropertyChangedListener;

            // Patient is computed on every read and has no setter to raise a notification, so each
            // change of Anonymize on the shared options must raise PropertyChanged for Patient
            // here.
            _notifyPropertyChangedListener.Attach<IExportOptions, bool>(_exportOptions, i => i.Anonymize,
                () => RaisePropertyChanged(() => Patient));
        }

        public ExportableImageViewInfoExt ExportableImageViewInfo { get; private set; }
        public DateTime CreationTimeStamp => Model.CreationTimeStamp;
        public IMediaBaseModel Model => ExportableImageViewInfo.MediaBase;

        public System.Windows.Media.Imaging.BitmapSource PreviewImage { get; private set; }

        public string FileName
        {
            get { return _fileName; }
            // Only code in this assembly assigns the name, and each assignment notifies bindings
            // even when the value is unchanged.
            internal set
            {
                _fileName = value;
                RaisePropertyChanged(() => FileName);
            }
        }
        public string DisplayName
        {
            get { return ExportFilenameCreator.CreateExportPreviewDisplayName(ExportableImageViewInfo); }
        }

        public IPatientModel Patient
        {
            // A fresh AnonymousPatient is built on each read while anonymizing.
            get { return _exportOptions.Anonymize ? (IPatientModel)new AnonymousPatient() : Model.RootNode.Patient; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                _isSelected = value;
                RaisePropertyChanged(() => IsSelected);
            }
        }

        /// <summary>
        /// The ids are compared as text, not as numbers, so an id of 10 sorts before 9.
        /// </summary>
        public int CompareTo(ExportItemViewModel other)
        {
            return String.Compare(this.ExportableImageViewInfo.ViewId.ToString(),
                other.ExportableImageViewInfo.ViewId.ToString(), StringComparison.Ordinal);
        }
    }
}
