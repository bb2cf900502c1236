using System;
using System.Windows.Media.Imaging;
using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Presentation.Common;
using VelnoLin.Tools.Types;
using Evvovik.ExportModule.Util;

namespace Evvovik.ExportModule.ExportItemChooser
{
	/// <summary>
	/// Represents a exported item in the UI.
	/// </summary>
	public class ExportItemViewModel : ViewModelBase, IRasterImageExportItem, IComparable<ExportItemViewModel>, ISelectable
	{
		/// <summary>
		/// ExportableImageViewInfo in this export item.
		/// </summary>
		public ExportableImageViewInfoExt ExportableImageViewInfo { get; }

		/// <summary>
		/// Preview Image of this export item.
		/// </summary>
		public BitmapSource PreviewImage { get; }

		/// <summary>
		/// Display name of export item.
		/// </summary>
		public string DisplayName => ExportFilenameCreator.CreateExportFilename(ExportableImageViewInfo, true);

		/// <summary>
		/// Set through the internal setter, which raises the change notification; the display name
		/// is computed from the view info instead.
		/// </summary>
		private string _fileName;

		/// <summary>
		/// File name of export item.
		/// </summary>
		public string FileName
		{
			get => _fileName;
			internal set
			{
				_fileName = value;
				RaisePropertyChanged(nameof(FileName));
			}
		}

		private bool _isSelected;

		/// <summary>
		/// Indicates whether the export item is currently selected.
		/// </summary>
		public bool IsSelected
		{
			get => _isSelected;
			set
			{
				_isSelected = value;
				RaisePropertyChanged(nameof(IsSelected));
			}
		}
		
		/// <summary>
		/// Only for sorting purposes, compares the view ids.
		/// </summary>
		public int CompareTo(ExportItemViewModel other)
		{
			// Ordinal comparison of the view ids' string forms, so ordering is culture independent
			// and follows character codes, not numeric value; other must not be null.
			return string.Compare(ExportableImageViewInfo.ViewId.ToString(),
				other.ExportableImageViewInfo.ViewId.ToString(),
				StringComparison.Ordinal);
		}

		/// <summary>
		/// Both values are fixed for the item's lifetime; only the file name and selection change
		/// afterwards.
		/// </summary>
		public ExportItemViewModel(ExportableImageViewInfoExt exportableImageViewInfo, BitmapSource previewImage)
		{
			ExportableImageViewInfo = exportableImageViewInfo;
			PreviewImage = previewImage;
		}
	}
}
