/*
 * Declares the diagnosis view model contract over IDiagnosisModel, with commands, a findings
 * collection and its selection, doctor selection and panel view models for binding. Callers can
 * also lock and unlock findings, commit the current item, save or restore view state, and register
 * or deregister for notifications.
 */
#region Using Directives

using System.Collections.ObjectModel;
using System.ComponentModel;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Business.UserManagement.Contracts;


#endregion

namespace Evvovik.Presentation.Diagnosis.Contracts;

public interface IDiagnosisViewModel : IViewModel<IDiagnosisModel>, IReadOnlyViewModel<IDiagnosisModel>, INotifyPropertyChanged
{
  IOwsUICommand DeleteFindingCommand { get; }


  IOwsUICommand AddFindingCommand { get; }


  IOwsUICommand RestoreViewStateCommand { get; }


  bool IsEnabled { get; }


  bool IsDescriptionUnsaved { get; }


  string ToolTip { get; }


  /// <summary>Currently selected <see cref="IFindingViewModel"/></summary>
  IFindingViewModel SelectedFinding { get; set; }


  ObservableCollection<IFindingViewModel> Findings { get; }


  IUserModel SelectedDoctor { get; set; }


  ObservableCollection<IUserModel> DoctorModelList { get; }


  bool MediaBaseModelSelected { get; }


  TextSnippetPanelViewModel TextSnippets { get; }


  bool FindingWithMatchingDoctorSelected { get; }


  OrderInformationPanelViewModel OrderInformationPanelViewModel { get; }


  void RestoreViewStateFromSelectedModel();

  /// <summary>
  /// Takes the business-layer finding model, fully qualified here, rather than the
  /// IFindingViewModel wrapper used elsewhere in this contract.
  /// </summary>
  void TrySaveViewState(VelnoLin.Business.FindingManagement.Contracts.IFindingModel findingModel);

  void CommitCurrentItem();


  void LockItem(IFindingViewModel findingViewModel);

  void UnlockItems();

  /// <summary>
  /// The Async suffix notwithstanding, this returns void, so callers cannot await completion or
  /// observe failures through a task.
  /// </summary>
  void RegisterForNotificationsAndEventsAsync();

  void DeregisterFromNotificationsAndEventsAsync();

  void Refresh();
}
