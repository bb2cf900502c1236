#region

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Tools;
using VelnoLin.Tools.Weak;
using VelnoLin.Tools.Extensions.Events.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Settings;
using Evvovik.Sidexis.Presentation.Common;
using Evvovik.SettingsManagement.Resources;
using Evvovik.SettingsManagement.Resources.Properties;

#endregion

namespace Evvovik.SettingsExplorer.Client
{
  /// <summary>
  /// ViewModel for main view of application settings
  /// </summary>
  public class SettingsExplorerViewModel : ViewModelBase
  {
    private readonly ObservableCollection<SectionViewModel> _sections;
    private readonly IOwsEventAggregator _eventAggregator;
    private readonly ISettingsManager _settingsManager;
    private readonly ILayoutManager _layoutManager;
    private SectionViewModel _selectedSection;
    private bool _isSynchronizing;

    /// <summary>
    /// Starts with one no-op handler so Invoke in CloseSettingsExplorer has something to call even
    /// when nothing subscribed.
    /// </summary>
    private OwsWeakMulticastDelegate _closeRequest = default(OwsWeakMulticastDelegate)
        .CombineUnique(() => { });

    private SectionViewModel _selectedSectionForRevert;

    /// <summary>
    /// Occurs when settings explorer needs to be closed.
    /// </summary>
    public event Action CloseRequest
    {
      add { _closeRequest = _closeRequest.CombineUnique(value); }
      remove { _closeRequest = _closeRequest.Remove(value); }
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="SettingsExplorerViewModel"/> class.
    /// </summary>
    /// <param name="owsEventAggregator">The ows event aregator.</param>
    /// <param name="settingsManager">The settings manager.</param>
    /// <param name="layoutManager">The layout manager.</param>
    /// <param name="userManager">The user manager</param>
    /// <param name="owsCategorizedConfiguration">The ows categorized configuration</param>
    public SettingsExplorerViewModel(IOwsEventAggregator owsEventAggregator, ISettingsManager settingsManager, ILayoutManager layoutManager, IUserManager userManager, IOwsCategorizedConfiguration owsCategorizedConfiguration)
    {
      _sections = new ObservableCollection<SectionViewModel>();

      _eventAggregator = owsEventAggregator;
      _settingsManager = settingsManager;
      _layoutManager = layoutManager;

      SaveCommand = new OwsUICommand(param => SaveIfModifiedAndClose(), param => IsSaveButtonEnabled());
      CancelCommand = new OwsUICommand(param => Cancel(), param => CanCancel());

      if (userManager != null && owsCategorizedConfiguration != null)
      {
        AccordionStateKeeper = new AccordionStateKeeper<SettingsAccordionConfiguration>(userManager, owsCategorizedConfiguration);
      }

      // Sections must exist before the preferred one is looked up below.
      SynchronizeSections();

      // A weak handler lets the settings manager outlive this dialog without holding it alive.
      System.Windows.WeakEventManager<ISettingsManager, SectionEventArgs>.AddHandler(settingsManager, "SectionRegistered", OnSectionRegistered);

      // Falls back to the first section when the current workspace view gives no preference or its
      // key matches no section.
      TrySelectPreferedSettings();
    }

    /// <summary>
    /// Gets the Save Command
    /// </summary>
    /// <value>
    /// The Save Command.
    /// </value>
    public IOwsUICommand SaveCommand { get; }

    /// <summary>
    /// Gets the Cancel Command
    /// </summary>
    /// <value>
    /// The Cancel Command.
    /// </value>
    public IOwsUICommand CancelCommand { get; }

    /// <summary>
    /// Gets the accordion state keeper
    /// </summary>
    public IAccordionStateKeeper AccordionStateKeeper { get; }

    /// <summary>
    /// Gets a value indicating whether the cancel button is default, i.e. it is enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if the cancel button is default, otherwise <c>false</c>.
    /// </value>
    /// /// <remarks>
    /// The default button is the save button but if the save button is not enabled
    /// then the default button is the cancel button.
    /// </remarks>
    public bool IsDefaultCancelButton => !IsDefaultSaveButton;

    /// <summary>
    /// Gets a value indicating whether the save button is default, i.e. it is enabled.
    /// </summary>
    /// <value>
    /// <c>true</c> if the save button is default, otherwise <c>false</c>.
    /// </value>
    /// /// <remarks>
    /// The default button is the save button but if the save button is not enabled
    /// then the default button is the cancel button.
    /// </remarks>
    public bool IsDefaultSaveButton => IsSaveButtonEnabled();

    /// <summary>
    /// Gets the sections.
    /// </summary>
    /// <returns></returns>
    public IEnumerable<SectionViewModel> Sections => _sections;

    /// <summary>
    /// Gets the selected section.
    /// </summary>
    /// <value>
    /// The selected section.
    /// </value>
    public SectionViewModel SelectedSection
    {
      get
      {
        return _selectedSection;
      }

      set
      {
        // While SynchronizeSections runs, assignments from the bound view are ignored; the method
        // sets _selectedSection itself once the list is rebuilt.
        if (_isSynchronizing)
        {
          return;
        }

        _selectedSection = value;

        if (_selectedSection != null)
        {
          // Picking a section always resets its category to the first one, or null when it has
          // none.
          _selectedSection.SelectedCategory = _selectedSection.Categories.FirstOrDefault();
        }

        RaisePropertyChanged(nameof(SelectedSection));
        RaisePropertyChanged(nameof(IsDefaultCancelButton));
        RaisePropertyChanged(nameof(IsDefaultSaveButton));
      }
    }

    /// <summary>
    /// Gets and sets the selected Section for Revert.
    /// </summary>
    /// <value>
    /// The selected section.
    /// </value>
    public SectionViewModel SelectedSectionForRevert
    {
      get
      {
        return _selectedSectionForRevert;
      }

      set
      {
        // A section that is no longer valid cannot be left: the view is pushed back to it and the
        // new value is dropped.
        if (!(SelectedSectionForRevert?.IsValid ?? true))
        {
          SelectedSection = SelectedSectionForRevert;
          return;
        }

        CompareSetRaiseProperty(ref _selectedSectionForRevert, value, nameof(SelectedSectionForRevert));
      }
    }

    /// <summary>
    /// Method to be call on the view to notify that a new category has been selected.
    /// </summary>
    /// <param name="oldCategory">The old selected category</param>
    /// <param name="newCategory">The new selected category</param>
    public void OnCategorySelected(CategoryViewModel oldCategory, CategoryViewModel newCategory)
    {
      // During resync the category change comes from code, not the user, so pending edits are not
      // saved here.
      if (!_isSynchronizing && IsValidToSave())
      {
        SaveUnmodifiedContent();
      }

      oldCategory?.Deinitialize();
      // Only the selected category is kept initialized; the old one is released before the new one
      // loads.
      newCategory.LazyInitialize();
      SaveCommand.RaiseCanExecuteChanged();
    }

    /// <summary>
    /// Saves if modified and close.
    /// </summary>
    public void SaveIfModifiedAndClose()
    {
      SaveUnmodifiedContent();
      CloseSettingsExplorer();
    }

    private void OnSectionRegistered(object sender, SectionEventArgs args)
    {
      SynchronizeSections();
    }

    private void TrySelectPreferedSettings()
    {
      var preferedSettings = _layoutManager.CurrentWorkspace.View as IPreferredSettings;

      // An empty key matches only a section whose key is empty, so usually the fallback applies.
      string preferredCategory = preferedSettings != null ? preferedSettings.PreferredCategory() : string.Empty;

      SelectedSection =
        _sections.FirstOrDefault(
          section => ((ISection) section.GetSectionInternal()).Key.Equals(preferredCategory)) ??
        _sections.FirstOrDefault();
    }

    private void SynchronizeSections()
    {
      try
      {
        _isSynchronizing = true;

        var previousSelectedSection = SelectedSection != null ? ((ISection) SelectedSection.GetSectionInternal()).Key : string.Empty;

        var previouseSelectedCategory = SelectedSection?.SelectedCategory != null && !(SelectedSection.SelectedCategory.GetCategoryInternal() is EmptyCategory)
          ? SelectedSection.SelectedCategory.DisplayName
          : string.Empty;

        // The view order follows OrderHint; OrderByExample below reorders _sections to match this
        // list after inserts.
        var allSectionsInSettingsManager = _settingsManager.Sections.OrderBy(section => section.OrderHint).ToList();

        Extensions.SynchronizeWith(
          _sections,
          allSectionsInSettingsManager,
          (section, internalSection) => section.GetSectionInternal() == internalSection,
          out var sectionsToDelete,
          out var sectionsToInsert,
          out var sectionsToUpdate);

        foreach (SectionViewModel section in sectionsToDelete)
        {
          ((ISection) section.GetSectionInternal()).CategoriesChanged -= SynchronizeSections;
          _sections.Remove(section);
        }

        foreach (ISection section in sectionsToInsert)
        {
          _sections.Add(new SectionViewModel(this, section));
          // A change in the section's categories rebuilds the whole list through this same method.
          section.CategoriesChanged += SynchronizeSections;
        }

        foreach (SectionViewModel section in sectionsToUpdate)
        {
          section.Update();
        }

        Extensions.OrderByExample(
          _sections,
          allSectionsInSettingsManager,
          (section, internalSection) => section.GetSectionInternal() == internalSection);

        // Matched by key, not by instance, so a section that was replaced keeps the user's
        // selection.
        _selectedSection = _sections.FirstOrDefault(
          section => ((ISection) section.GetSectionInternal()).Key == previousSelectedSection);

        // Prefer the first section that has categories; only if none has any is the first section
        // used.
        if (SelectedSection == null || !SelectedSection.Categories.Any())
        {
          SectionViewModel sectionViewModel = _sections.FirstOrDefault(viewModel => viewModel.Categories.Any());

          _selectedSection = sectionViewModel ?? _sections.FirstOrDefault();

          if (_selectedSection != null)
          {
            _selectedSection.SelectedCategory = _selectedSection.Categories.FirstOrDefault();
          }
        }
        else
        {
          SectionViewModel selectedSection = SelectedSection;
          // The category is matched by display name; if it vanished, First is safe because this
          // branch requires at least one category.
          CategoryViewModel category =
            SelectedSection.Categories.FirstOrDefault(categoryViewModel => categoryViewModel.DisplayName == previouseSelectedCategory) ??
            SelectedSection.Categories.First();
          selectedSection.SelectedCategory = category;
        }

        RaisePropertyChanged(nameof(SelectedSection));
        RaisePropertyChanged(nameof(IsDefaultCancelButton));
        RaisePropertyChanged(nameof(IsDefaultSaveButton));
      }
      finally
      {
        // Reset in finally so a failed resync does not leave the selection setter blocked.
        _isSynchronizing = false;
      }
    }

    private bool CanCancel()
    {
      // Raised here because the view queries CanExecute often, which keeps the default button in
      // step with validity.
      RaisePropertyChanged("IsDefaultCancelButton");
      RaisePropertyChanged("IsDefaultSaveButton");

      return true;
    }

    private void Cancel()
    {
      // Only modified content is reset; unmodified content keeps its state.
      foreach (IContent content in AllContents().Where(content => content.IsModified))
      {
        content.Reset();
      }

      CloseSettingsExplorer();
    }

    private void CloseSettingsExplorer()
    {
      // Listeners are told first; then the selected content is closed and the sections are left.
      _closeRequest.Invoke();
      var selectedSection = SelectedSection;

      var selectedCategory = selectedSection?.SelectedCategory;

      selectedCategory?.SelectedContent?.Close();

      // The settings manager and its sections outlive the dialog: without this, they keep the
      // closed view model alive and resynchronizing it.
      System.Windows.WeakEventManager<ISettingsManager, SectionEventArgs>.RemoveHandler(_settingsManager, "SectionRegistered", OnSectionRegistered);
      foreach (SectionViewModel section in _sections)
      {
        ((ISection) section.GetSectionInternal()).CategoriesChanged -= SynchronizeSections;
      }
    }

    private bool IsSaveButtonEnabled()
    {
      return IsValidToSave();
    }

    private bool IsContentModified()
    {
      return AllContents().Any(x => x.IsModified);
    }

    private bool IsValidToSave()
    {
      // With no modified content this is true, so Save is enabled even when nothing changed.
      return AllContents().Where(x => x.IsModified).All(x => x.IsValid);
    }

    private void SaveUnmodifiedContent()
    {
      if (!IsContentModified())
      {
        return;
      }

      // Callers are expected to check validity first; reaching here with invalid modified content
      // throws and nothing is saved.
      if (!IsValidToSave())
      {
        throw new Exception("Save of settings is not allowed because of invalid settings content.");
      }

      // The message is built before saving, from the flags the contents currently carry.
      ShowRestartMessageIfRequired();

      // ToList takes a snapshot so Save can change IsModified without disturbing the enumeration.
      foreach (var content in AllContents().Where(x => x.IsModified).ToList())
      {
        content.Save();
      }
    }

    private void ShowRestartMessageIfRequired()
    {
      var restartRequirements = AllContents().OfType<IRestartRequirements>().ToList();
      var isSidexisLinkRestartRequired = restartRequirements.Any(content => content.IsSidexisLinkServerRestartRequired);
      var isSidexisRestartRequired = restartRequirements.Any(content => content.IsRestartOfAllClientsRequired);
      var isRestartRequired = restartRequirements.Any(content => content.IsServerRestartRequired);

      // The generic restart flag is used only when no specific client or server restart is asked
      // for.
      if (!(isSidexisLinkRestartRequired || isSidexisRestartRequired || isRestartRequired))
      {
        var settingsThatNeedRestart = AllContents().Where(x => x.IsRestartRequired).ToList();

        if (settingsThatNeedRestart.Any())
        {
          foreach (var content in settingsThatNeedRestart)
          {
            // Flags are cleared once reported so the same message is not shown on the next save.
            content.IsRestartRequired = false;
          }

          _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(Resources.RestartRequiredMessage, null, false));
        }

        return;
      }

      // All three flags are cleared on every content that can carry them, including ones that did
      // not raise them.
      foreach (var content in restartRequirements)
      {
        content.IsSidexisLinkServerRestartRequired = false;
        content.IsRestartOfAllClientsRequired = false;
        content.IsServerRestartRequired = false;
      }

      var text = RestartRequirementsUtil.BuildRestartRequirementMessage(isSidexisRestartRequired, isRestartRequired, isSidexisLinkRestartRequired);

      _eventAggregator.GetEvent<ConfirmMessageEvent>().Publish(new ConfirmMessage(text, null, false));
    }

    /// <summary>
    /// Tells every page that keeps cached input (its view or itself) to drop it, as the
    /// explorer closes.
    /// </summary>
    public void ClearCache()
    {
      foreach (var content in AllContents())
      {
        (content as ISettingsCacheHolder)?.ClearCache();
        (content.View as ISettingsCacheHolderView)?.ClearCache();
      }
    }

    private IEnumerable<IContent> AllContents()
    {
      // Passes null to AllContents of each category, across every section, not only the selected
      // one.
      return _sections.SelectMany(x => x.Categories).SelectMany(x => x.AllContents(null));
    }
  }
}
