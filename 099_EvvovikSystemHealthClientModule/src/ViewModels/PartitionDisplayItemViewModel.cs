/*
 * Builds and refreshes the rows shown for one disk partition. The constructor takes the name from
 * the partition's drive, creates the row collection and then runs Update, which passes five fixed
 * categories through AddOrUpdateDisplayItem. The first call adds one row per category, and later
 * calls find each row by category and overwrite it, so the rows stay in the same order. Only the
 * free-space row has a visible health indicator.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Media;
using Evvovik.SystemHealth.ClientModule.Annotations;
using Evvovik.SystemHealth.ClientModule.Converter;
using Evvovik.SystemHealth.Common;
using Evvovik.SystemHealth.Contracts;

namespace Evvovik.SystemHealth.ClientModule.ViewModels;

public class PartitionDisplayItemViewModel : INotifyPropertyChanged
{
	public PartitionDisplayItemViewModel(PartitionInfo partitionInfo)
	{
		Name = partitionInfo.Drive;
		// The collection has to be created before Update runs, because AddOrUpdateDisplayItem
		// searches and adds to it.
		PartitionInfoDisplayItems = new ObservableCollection<SystemHealthDisplayItemViewModel>();
		Update(partitionInfo);
	}

	public void Update(PartitionInfo partitionInfo)
	{
		var freeDiskSpaceDisplay = SystemInformationHelper.FormatFileSize(partitionInfo.FreeDiskSpace);
		// Its indicator brush comes from the partition's free-space health state.
		AddOrUpdateDisplayItem("FreeDiskSpace", "Free disk space", freeDiskSpaceDisplay, Visibility.Visible,
			EnumSystemHealthStateToBrushConverter.ToBrush(partitionInfo.FreeDiskSpaceHealthState));

		var totalDiskSpaceDisplay = SystemInformationHelper.FormatFileSize(partitionInfo.TotalDiskSpace);
		// Hidden indicators still get a transparent brush, so the row always has a defined brush.
		AddOrUpdateDisplayItem("TotalDiskSpace", "Total disk space", totalDiskSpaceDisplay, Visibility.Hidden,
			Brushes.Transparent);

		AddOrUpdateDisplayItem("IsUsedForInstallation", "Used for installation:",
			partitionInfo.IsUsedForInstallation.ToString(),
			Visibility.Hidden, Brushes.Transparent);
		AddOrUpdateDisplayItem("IsUsedForPData", "Used for PDATA:", partitionInfo.IsUsedForPData.ToString(),
			Visibility.Hidden, Brushes.Transparent);
		AddOrUpdateDisplayItem("IsUsedForSPData", "Used for secure PDATA:", partitionInfo.IsUsedForSPData.ToString(),
			Visibility.Hidden, Brushes.Transparent);
	}

	private void AddOrUpdateDisplayItem(string category, string description, string info,
		Visibility indicatorVisisbility, Brush indicatorBrush)
	{
		// The category string is the lookup key, not the description. If two rows ever shared a
		// category, only the first would be updated.
		var existingItem = PartitionInfoDisplayItems.FirstOrDefault(item => item.Category == category);
		if (existingItem != null)
		{
			// Changing the existing row instead of replacing it keeps the same instance at the
			// same position in the collection.
			existingItem.Info = info;
			existingItem.SystemHealthIndicatorVisibility = indicatorVisisbility;
			existingItem.SystemHealthIndicatorBrush = indicatorBrush;
		}
		else
		{
			PartitionInfoDisplayItems.Add(new SystemHealthDisplayItemViewModel(category, description, info,
				indicatorVisisbility, indicatorBrush));
		}
	}

	public string Name { get; }

	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
	{
		var handler = PropertyChanged;
		// With no subscribers there is nothing to call, so the method returns early.
		if (handler == null) return;
		handler(this, new PropertyChangedEventArgs(propertyName));
	}

	public ObservableCollection<SystemHealthDisplayItemViewModel> PartitionInfoDisplayItems { get; }
}
