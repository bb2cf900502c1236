/*
 * Drives the select-files dialog in the global workspace. OpenDialog remembers which workspace to
 * return to, turns off drag and drop and shows the dialog view. CancelDialog and StartImport both
 * restore that workspace and turn drag and drop back on. StartImport then either publishes an
 * import request or shows a message when too many files would be open, so OpenDialog is expected
 * to run first.
 */
using System.Collections.Generic;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Context;
using Evvovik.Business.Import.Contracts.Events;
using Evvovik.ImportModule.Resources;
using Evvovik.Sidexis.Business.Common.Configuration;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Business.Model.Contracts.Events;
using Evvovik.Sidexis.Business.Common.Contracts.Help;

namespace Evvovik.ImportModule.SelectFiles
{
    public class SelectFilesModel : ISelectFilesModel
    {
        private readonly ILayoutManager _layoutManager;
        private readonly LayoutableView _selectFilesView;
        private readonly SetDragAndDropBehaviorEvent _setDragAndDropBehaviorEvent;
        private readonly StartImportRequestEvent _startImportRequestEvent;
        private LayoutableView _preservedWorkspace;
        private IConfirmMessageController _confirmMessageController;

        public SelectFilesModel(ILayoutManager layoutManager, IConfirmMessageController confirmMessageController, IOwsEventAggregator eventAggregator)
        {
            _layoutManager = layoutManager;
            // The view is created once, with this instance as its model, and is registered and
            // unregistered again on every opening.
            _selectFilesView = _layoutManager.CreateLayoutableView<SelectFilesView, SelectFilesViewModel, ISelectFilesModel>(ContextCategory.GlobalWorkspace, this);
            _selectFilesView.RegisterContextHelp(Help.HelpFilename, Properties.Resources.HelpTitle, "");
            _setDragAndDropBehaviorEvent = eventAggregator.GetEvent<SetDragAndDropBehaviorEvent>();
            _startImportRequestEvent = eventAggregator.GetEvent<StartImportRequestEvent>();
            _confirmMessageController = confirmMessageController;
        }

        public int NrOfAlreadyOpenedFiles { get; set; }
        public LayoutableView PreservedWorkspace => _preservedWorkspace;

        public void CancelDialog()
        {
            SwitchToPreviousView();
        }

        public void OpenDialog(LayoutableView previousView=null)
        {
            // With no explicit view given, the workspace shown at the moment of opening is the one
            // restored later.
            _preservedWorkspace = previousView ?? _layoutManager.CurrentWorkspace;
            _setDragAndDropBehaviorEvent.Publish(false);
            _layoutManager.RegisterView(_selectFilesView);
        }

        public void StartImport(List<string> selectedItems)
        {
            // The previous view comes back before the limit check, so the import or the warning
            // happens on the restored workspace.
            SwitchToPreviousView();

            // Files already open count against the limit. For example, if the limit were 10 with 4
            // files open, 6 selected files pass (10 ≤ 10) but 7 are refused.
            if (selectedItems.Count + NrOfAlreadyOpenedFiles <=
                SidexisCommonConfiguration.MaximumItemsPerImportProcess)
            {
                _startImportRequestEvent.Publish(selectedItems);
            }
            else
            {
                // On refusal, nothing is imported, and the message shows the limit value after the
                // text.
                _confirmMessageController.Show(
                    new ConfirmMessage(
                        new[]
                        {
                            $"{Properties.Resources.TooManyFilesSelected} {SidexisCommonConfiguration.MaximumItemsPerImportProcess}"
                        }, Properties.Resources.InvalidSelection, false));
            }
        }

        private void SwitchToPreviousView()
        {
            _layoutManager.TryUnregisterView(_selectFilesView);
            _layoutManager.TryRegisterView(_preservedWorkspace);
            // This undoes the Publish(false) in OpenDialog.
            _setDragAndDropBehaviorEvent.Publish(true);
        }
    }
}
