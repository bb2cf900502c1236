/*
 * Turns one media summary container into display text and visibility flags for a WPF view. Setting
 * MediaSummary stores the container, and each getter derives its value from it again on every
 * read. WarningTexts and WarningVisibility call the same private checks, so the list and its
 * visibility agree. IsFdi is passed to the anatomic region formatting.
 */
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Tools.Types;
using System.Collections.Generic;
using System.Windows;
using Evvovik.Sidexis.Common.Resources.Properties;
using Resxs = Evvovik.Sidexis.Common.Resources.Properties.Resources;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Presentation.MediaManagement
{
	public partial class MediaSummaryDisplayViewModel : NotifyPropertyChangedBase
	{

		#region Properties

		private bool _isFdi = false;

		private IMediaSummaryContainer _mediaSummary;



		public IMediaSummaryContainer MediaSummary
		{
			get { return _mediaSummary; }
			set
			{
				_mediaSummary = value;
				// Every derived property below reads _mediaSummary, so one change notifies them
				// all.
				RaisePropertyChanged(nameof(MediaName));
				RaisePropertyChanged(nameof(CreationTimeText));
				RaisePropertyChanged(nameof(WarningVisibility));
				RaisePropertyChanged(nameof(WarningTexts));
				RaisePropertyChanged(nameof(AnatomicRegions));
				RaisePropertyChanged(nameof(AnatomicRegionVisibility));
				RaisePropertyChanged(nameof(ExternalMediaType));
			}
		}

		public string MediaName => _mediaSummary?.Info?.Name ?? string.Empty;

		public string AnatomicRegions
		{
			get
			{
				if (_mediaSummary != null)
				{
					// The region list is built, then rendered as localized comma-separated text
					// using IsFdi.
					return _mediaSummary.Info.AnatomicRegions.SafeBuild().ToLocalizedCsv(IsFdi);
				}

				return string.Empty;
			}
		}

		public string ExternalMediaType =>
			_mediaSummary?.Info?.MediaDescriptor?.ClassicTakeType ?? string.Empty;

		/// <summary>
		/// Formats the same timestamp twice, as a short date and then a short time in the current
		/// culture, joined by a comma.
		/// </summary>
		public string CreationTimeText => _mediaSummary != null
			? string.Format("{0:d}, {1:t}", _mediaSummary.Info.CreationTimeStamp, _mediaSummary.Info.CreationTimeStamp)
			: string.Empty;

		public IList<string> WarningTexts
		{
			get
			{
				// A new list is built on each read, and it stays empty when no summary is set. The
				// order of the checks sets the order in which warnings are shown.
				IList<string> warningTexts = new List<string>();
				if (_mediaSummary != null)
				{
					if (UnsupportedMediaWarning())
					{
						warningTexts.Add(Resxs.Warning_MediatypeNotSupported);
					}
					if (IsOutsourcedWarning())
					{
						warningTexts.Add(Resxs.Warning_IsOutsourced);
					}
					if (HasErroneousMedia())
					{
						warningTexts.Add(Resxs.Warning_ErroneousMedia);
					}
				}

				return warningTexts;
			}
		}

		public Visibility WarningVisibility
		{
			get
			{
				// Hidden rather than Collapsed keeps the warning area's layout space reserved.
				return _mediaSummary != null &&
					(UnsupportedMediaWarning() ||
					HasErroneousMedia() ||
					IsOutsourcedWarning())
					? Visibility.Visible
					: Visibility.Hidden;
			}
		}

		public Visibility AnatomicRegionVisibility
		{

			get
			{
				// Visible only when the formatted text has non-whitespace content, so an empty
				// region list hides it.
				return _mediaSummary != null && AnatomicRegions.IsNotNullOrWhiteSpace()
					? Visibility.Visible
					: Visibility.Hidden;
			}
		}

		/// <summary>
		/// Setting this raises no notification, so AnatomicRegions shows the new value only when it
		/// is read again, such as after MediaSummary is set.
		/// </summary>
		public bool IsFdi
		{
			get => _isFdi;
			set
			{
				_isFdi = value;
			}
		}

		#endregion

		private bool UnsupportedMediaWarning()
		{
			// Warns when the load capability reports that media registration is unavailable.
			return ! _mediaSummary.GetLoadCapabilityInfo().MediaRegistrationAvailable;
		}
		private bool IsOutsourcedWarning()
		{
			return _mediaSummary.Info.IsOutsourced;
		}
		private bool HasErroneousMedia()
		{
			return false;
		}
	}
}
