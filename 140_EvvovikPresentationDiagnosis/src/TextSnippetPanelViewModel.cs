/*
 * Builds the text-snippet buttons for a diagnosis panel from localized resource entries whose keys
 * start with "Button_TextSnippet_". Pressing a snippet button adds that snippet's description to
 * the selected finding's text. The constructor picks the first culture whose resource set has such
 * entries and turns each entry into a TextSnippet ordered by its numeric suffix. Each snippet is
 * then wrapped in a TextSnippetViewModel with its own command. When more than nine buttons exist,
 * a "More" button takes the ninth slot and the rest go to a popup list that MorePopupIsOpen
 * toggles. Command failures are logged and shown to the user as a warning rather than rethrown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Resources;
using System.Runtime.CompilerServices;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Fundamentals.UI.Controls;
using OptionsControl = VelnoLin.Fundamentals.UI.Controls.OptionsControl;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using VelnoLin.Resources.Properties;
using VelnoLin.Shell.Contracts.Dialog;
using VelnoLin.Tools.Types;
using Evvovik.Diagnosis.Resources.Properties;
using Evvovik.Presentation.Diagnosis.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    public sealed class TextSnippetPanelViewModel : NotifyPropertyChangedBase
    {
        private readonly IDiagnosisViewModel _diagnosisViewModel;
        private readonly ILogger _logger;
        private readonly IDialogService _dialogService;
        private readonly ObservableCollection<TextSnippetViewModel> _visibleTextSnippets;
        private readonly ObservableCollection<TextSnippetViewModel> _moreTextSnippets;

        private bool _morePopupIsOpen;

        internal TextSnippetPanelViewModel(IDiagnosisViewModel diagnosisViewModel, ILoggerService loggerService, IDialogService dialogService)
        {
            if (diagnosisViewModel == null)
                throw new ArgumentNullException("diagnosisViewModel");
            if (loggerService == null)
                throw new ArgumentNullException("loggerService");
            if (dialogService == null)
                throw new ArgumentNullException("dialogService");

            _diagnosisViewModel = diagnosisViewModel;
            _logger = loggerService.GetLogger(GetType());
            _dialogService = dialogService;

            // Tries the UI culture, then the current culture, then en-US, then en. GetResourceSet
            // returns null for a set that holds no snippet key, which moves the chain on to the
            // next culture.
            var resourceSet = GetResourceSet(CultureInfo.CurrentUICulture)
                              ?? GetResourceSet(CultureInfo.CurrentCulture)
                              ?? GetResourceSet(new CultureInfo("en-US"))
                              ?? GetResourceSet(new CultureInfo("en"));

            // Snippets are sorted by the parsed integer Index, so suffix 2 comes before 10, which
            // plain string order would reverse. Entries with an empty title are dropped after
            // sorting, so a translation can hide a snippet by leaving its title blank.
            var buttons = resourceSet.Cast<DictionaryEntry>()
                                     .Where(x => x.Key.ToString().StartsWith("Button_TextSnippet_"))
                                     .Select(x => BuildTextSnippet(x, resourceSet))
                                     .OrderBy(x => x.Index)
                                     .Where(x => !string.IsNullOrEmpty(x.Title))
                                     .Select(CreateButton)
                                     .ToList();

            // With 12 snippet buttons, "More" is inserted at index 8, giving 13 items. The first
            // nine (eight snippets plus More) are visible and the last five snippets go to the
            // popup. With exactly nine snippets, all nine are shown and no More button is made.
            if (buttons.Count > 9)
            {
                var lastButton = new TextSnippetViewModel
                {
                    ButtonAutomationId = "More",
                    ButtonTitle = Resources.ButtonText_More,
                    ButtonCommand = new OwsUICommand(ExecuteMoreTextSnippetsCommand)
                };

                buttons.Insert(8, lastButton);
            }

            _visibleTextSnippets = new ObservableCollection<TextSnippetViewModel>(buttons.Take(9));
            _moreTextSnippets = new ObservableCollection<TextSnippetViewModel>(buttons.Skip(9));
        }

        public bool MorePopupIsOpen
        {
            get
            {
                return _morePopupIsOpen;
            }

            set
            {
                CompareSetRaiseProperty(ref _morePopupIsOpen, value, nameof(MorePopupIsOpen));
            }
        }

        public ObservableCollection<TextSnippetViewModel> VisibleTextSnippets => _visibleTextSnippets;

        public ObservableCollection<TextSnippetViewModel> MoreTextSnippets => _moreTextSnippets;

        private static TextSnippet BuildTextSnippet(DictionaryEntry resource, ResourceSet resourceSet)
        {
            // The text after the prefix must be an integer, because int.Parse throws on a suffix
            // such as "A". The same suffix finds the description, so Button_TextSnippet_4 pairs
            // with TextSnippet_4.
            var indexString = resource.Key.ToString().Substring("Button_TextSnippet_".Length);

            var textSnippet = new TextSnippet
            {
                AutomationId = resource.Key.ToString(),
                Index = int.Parse(indexString),
                Title = (string)resource.Value,
                Description = resourceSet.GetString($"TextSnippet_{indexString}"),
            };

            return textSnippet;
        }

        private static ResourceSet GetResourceSet(CultureInfo desiredCultureInfo)
        {
            ResourceManager resourceManager = Resources.ResourceManager;
            // With tryParents, a specific culture such as de-AT can still yield its parent or
            // neutral resources, so the snippet check below may succeed through a parent culture.
            ResourceSet resourceSet = resourceManager.GetResourceSet(desiredCultureInfo, createIfNotExists: true, tryParents: true);

            return ContainsFindingTextSnippets(resourceSet)
                ? resourceSet
                : null;
        }

        private static bool ContainsFindingTextSnippets(ResourceSet resourceSet)
        {
           // A set qualifies if at least one key has the button prefix. Matching description keys
           // are not checked here.
           return resourceSet.Cast<DictionaryEntry>().Count(x => x.Key.ToString().StartsWith("Button_TextSnippet_")) > 0;
        }

        private void ExecuteMoreTextSnippetsCommand()
        {
            try
            {
                // Toggling lets the same More button both open and close the popup.
                MorePopupIsOpen = !MorePopupIsOpen;
            }
            catch (Exception ex)
            {
                TraceExecutionException(ex);
            }
        }

        private TextSnippetViewModel CreateButton(TextSnippet textSnippet)
        {
            var button = new TextSnippetViewModel { ButtonAutomationId = textSnippet.AutomationId };
            button.ButtonTitle = textSnippet.Title;
            // Each command captures its own TextSnippet, so executing it always uses the
            // description built for this button. The button is enabled only while
            // CanExecuteTextSnippetCommand returns true.
            button.ButtonCommand = new OwsUICommand(() => ExecuteTextSnippetCommand(textSnippet), () => CanExecuteTextSnippetCommand(textSnippet));

            return button;
        }

        private bool CanExecuteTextSnippetCommand(TextSnippet textSnippet)
        {
            bool result;

            try
            {
                IFindingViewModel finding = _diagnosisViewModel.SelectedFinding;
                if (finding == null)
                {
                    result = false;
                }
                else
                {
                    result = true;
                    if (finding.Text != null)
                    {
                        // Keeps the combined text under 200 characters: a 150-character finding
                        // with a 49-character description gives 199 and is allowed, while a
                        // 50-character description is not. The "; " separator added on execute is
                        // not counted. A null description throws here, which the catch turns into
                        // a disabled button.
                        result = finding.Text.Length + textSnippet.Description.Length < 200;
                    }
                }
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
                result = false;
            }

            return result;
        }

        private void ExecuteTextSnippetCommand(TextSnippet textSnippet)
        {
            try
            {
                // Closes the popup first, so picking a snippet from the More list also dismisses
                // the list.
                MorePopupIsOpen = false;

                IFindingViewModel selectedFinding = _diagnosisViewModel.SelectedFinding;
                // Blank text is replaced by the description; otherwise the description is
                // appended, so "fracture" plus "no displacement" gives "fracture; no
                // displacement". The change is then committed through CommitCurrentItem.
                selectedFinding.Text = string.IsNullOrWhiteSpace(selectedFinding.Text)
                                           ? textSnippet.Description
                                           : (selectedFinding.Text + "; " + textSnippet.Description);

                _diagnosisViewModel.CommitCurrentItem();
            }
            catch (Exception exception)
            {
                TraceExecutionException(exception);
            }
        }

        /// <summary>
        /// The warning is written to the log under the name of the failing command method, and the
        /// same failure is shown to the user as a warning dialog with the given caption and
        /// message.
        /// </summary>
        private void TraceExecutionException(string caption, string message, Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            _logger.Warn($"An exception occurred upon execution of the method {commandMethodName}.", exception);
            _dialogService.ShowUserMessage(caption, message, OptionsControl.OptionsIcon.Warning);
        }

        private void TraceExecutionException(Exception exception, [CallerMemberName] string commandMethodName = null)
        {
            // Uses the generic warning title and formats the exception message into the error
            // text. It passes the caller name on, so the log names the original command instead of
            // this overload.
            TraceExecutionException(BasicResources.WarningMessageTitle, string.Format(BasicResources.WarningMessageOnError, exception.Message), exception, commandMethodName);
        }
    }
}
