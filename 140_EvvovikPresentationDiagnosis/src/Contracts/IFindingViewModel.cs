/*
 * Declares the per-finding view model contract: it wraps an IFindingModel and exposes editable
 * text, anatomic regions, an image and state flags, with property change notifications.
 */
#region Using Directives

using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Windows.Media.Imaging;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Data.Dto;


#endregion

namespace Evvovik.Presentation.Diagnosis.Contracts;

public interface IFindingViewModel : INotifyPropertyChanged
{
  IFindingModel Finding { get; }


  bool IsEmpty { get; }


  /// <summary>
  /// Callers can set this flag, unlike the read-only IsTextModifiedLocally below.
  /// </summary>
  bool IsUserModified { get; set; }


  bool IsTextModifiedLocally { get; }


  ObservableCollection<IAnatomicRegion> AnatomicRegions { get; }


  bool ShowImagePopup { get; }


  string Fineprint { get; }


  bool MatchingDoctorSelected { get; }


  BitmapSource Image { get; }


  string Text { get; set; }


  string AnatomicRegionString { get; }


  bool IsReadOnlyActive { get; set; }


  bool IsFindingEnabled { get; }


  /// <summary>
  /// Unlike RefreshDoctor, refreshing from a FindingDto returns a bool result to the caller.
  /// </summary>
  bool Refresh(FindingDto dto);

  void RefreshDoctor();

  void CommitTextualChanges();
}
