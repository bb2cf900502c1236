/*
 * Builds and refreshes three rows for one storage device: size, disk state and whether media is
 * loaded. It uses the same steps as the partition view model: the constructor creates the
 * collection and calls Update, and each later Update finds the rows by category and overwrites
 * them in place. All three indicators are visible.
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

public class StorageDisplayItemViewModel : INotifyPropertyChanged
{
	public StorageDisplayItemViewModel(StorageInfo storageInfo)
	{
		Name = storageInfo.Name;
		StorageInfoDisplayItems = new ObservableCollection<SystemHealthDisplayItemViewModel>();
		Update(storageInfo);
	}

	public void Update(StorageInfo storageInfo)
	{
		AddOrUpdateDisplayItem("Size", "Size", SystemInformationHelper.FormatFileSize(storageInfo.Size),
			Visibility.Visible, Brushes.Transparent);
		AddOrUpdateDisplayItem("DiskState", "State", storageInfo.DiskState.ToString(), Visibility.Visible,
			StorageInfoToBrushConverter.ToBrush(storageInfo.DiskState));
		AddOrUpdateDisplayItem("MediaLoaded", "Media loaded", storageInfo.MediaLoaded.ToString(), Visibility.Visible,
			storageInfo.MediaLoaded ? Brushes.Green : Brushes.Red);
	}

	private void AddOrUpdateDisplayItem(string category, string description, string info,
		Visibility indicatorVisibility, Brush indicatorBrush)
	{
		// The category string is the key. A row found here is changed in place, and only a missing
		// category adds a new row at the end.
		var token = StorageInfoDisplayItems.FirstOrDefault(item => item.Category == category);
		if (token != null)
		{
			token.Info = info;
			token.SystemHealthIndicatorVisibility = indicatorVisibility;
			token.SystemHealthIndicatorBrush = indicatorBrush;
		}
		else
		{
			StorageInfoDisplayItems.Add(
				new SystemHealthDisplayItemViewModel(category, description, info, indicatorVisibility, indicatorBrush));
		}
	}

	public string Name { get; }

	public event PropertyChangedEventHandler PropertyChanged;

	[NotifyPropertyChangedInvocator]
	protected virtual void RaisePropertyChanged([CallerMemberName] string propertyName = null)
	{
		var handler = PropertyChanged;
		// The null-conditional call raises nothing when there are no subscribers.
		handler?.Invoke(this, new PropertyChangedEventArgs(propertyName));
	}

	public ObservableCollection<SystemHealthDisplayItemViewModel> StorageInfoDisplayItems { get; }
}
