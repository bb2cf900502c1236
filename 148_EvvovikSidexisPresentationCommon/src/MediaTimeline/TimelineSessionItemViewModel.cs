/*
 * Timeline entry view model that wraps one media session summary. Setting the summary copies its
 * last-modified time, creation time and guid into sorting and base state, or uses minimum dates
 * and an empty guid when it is null, and resets the deleted and outsourced flags. WorkSpaces
 * groups the session's workspaces by type into icon and count pairs through the icon registrar.
 * Several base members are fixed here: no diagnosis, always enabled, no icons.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Types;

namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
	public sealed class TimelineSessionItemViewModel : TimelineItemViewModelBase
	{
		// ReSharper disable once RedundantDefaultMemberInitializer
		private static int _keyCounter = 0;

		// ReSharper disable once RedundantDefaultMemberInitializer
		private MediaSessionSummary _mediaSessionSummary = default;
		private IMediaSessionIconRegistrar _mediaSessionIconRegistrar;

		private DateTime _dateTimeToSortBy;
		private readonly int key;
		private readonly ObservableCollection<AnatomicRegionName> anatomicRegions;


		internal TimelineSessionItemViewModel(
			MediaSessionSummary mediaSessionSummary,
			IMediaDescriptorNameResolver mediaDescriptorNameResolver,
			IMediaSessionIconRegistrar mediaSessionIconRegistrar)
			: base(mediaDescriptorNameResolver)
		{
			// Interlocked.Add returns the incremented value, so the first instance gets key 1, the
			// second key 2, even when they are created on different threads.
			key = Interlocked.Add(ref _keyCounter, 1);
			anatomicRegions = new ObservableCollection<AnatomicRegionName>();

			_mediaSessionIconRegistrar = mediaSessionIconRegistrar;

			MediaSessionSummary = mediaSessionSummary;
		}


		public override string PreviewImagePath => MediaSessionSummary.PreviewFilePath;

		public MediaSessionSummary MediaSessionSummary
		{
			get => _mediaSessionSummary;
			// SetData is handed to CompareSetRaiseProperty as a callback, and it refreshes the
			// dates, guid and flags from the new summary.
			set => CompareSetRaiseProperty(ref _mediaSessionSummary, value, null, null, nameof(MediaSessionSummary), () => SetData(value), this);
		}

		public ObservableCollection<KeyValuePair<Uri, int>> WorkSpaces
		{
			get
			{
				if (MediaSessionSummary == null || MediaSessionIconRegistrar == null)
				{
					return new ObservableCollection<KeyValuePair<Uri, int>>();
				}

				// A new collection is built on every read. For example, workspace types A, A, B
				// give two pairs: A's icon with 2 and B's icon with 1.
				return
					new ObservableCollection<KeyValuePair<Uri, int>>(MediaSessionSummary.Workspaces
						.GroupBy(workspace => workspace.WorkspaceType).Select(CreateIconCountPair));
			}
		}

		public IMediaSessionIconRegistrar MediaSessionIconRegistrar
		{
			get => _mediaSessionIconRegistrar;
			set
			{
				// WorkSpaces is named in the call because its content is built through the
				// registrar.
				CompareSetRaiseProperty(ref _mediaSessionIconRegistrar, value, nameof(WorkSpaces));
			}
		}

		public override bool HasDiagnosis { get => false; }

		public override int Key => key;

		public override bool IsEnabled { get => true; set { } }

		public override ImageSource Icon { get => null; set { } }

		public override ImageSource BigIcon { get => null; set { } }

		public override ObservableCollection<AnatomicRegionName> AnatomicRegions { get => anatomicRegions; }

		public override DateTime DateTimeToSortBy => _dateTimeToSortBy;

		/// <summary>
		/// Both setters read the summary directly, so they need a non-null MediaSessionSummary.
		/// </summary>
		public void SetDateTimeToSortByToLastModified() => SetDateTimeToSortBy(MediaSessionSummary.LastModified);

		public void SetDateTimeToSortByToCreationTimeStamp() => SetDateTimeToSortBy(MediaSessionSummary.CreationTimeStamp);

		private void SetDateTimeToSortBy(DateTime value) =>
			CompareSetRaiseProperty(ref _dateTimeToSortBy, value, nameof(DateTimeToSortBy));


		private void SetData(MediaSessionSummary mediaSessionSummary)
		{
			if (mediaSessionSummary != null)
			{
				// Writing the field directly raises no DateTimeToSortBy notification.
				// Last-modified time is the default sort key.
				_dateTimeToSortBy = MediaSessionSummary.LastModified;
				CreationDateTime = MediaSessionSummary.CreationTimeStamp;

				AttachedDataGuid = MediaSessionSummary.Guid;
			}
			else
			{
				_dateTimeToSortBy = DateTime.MinValue;
				CreationDateTime = DateTime.MinValue;
				AttachedDataGuid = Guid.Empty;
			}

			IsDeleted = false;
			IsOutsourced = false;
		}

		/// <summary>
		/// The group key is the workspace type, which the registrar maps to an icon URI. The count
		/// is the number of workspaces of that type.
		/// </summary>
		private KeyValuePair<Uri, int> CreateIconCountPair(IGrouping<string, MediaWorkspaceSummary> mediaWorkspaceGroup) =>
			new KeyValuePair<Uri, int>(MediaSessionIconRegistrar.GetIconForWorkspaceTypeOrDefault(mediaWorkspaceGroup.Key), mediaWorkspaceGroup.Count());
	}
}
