/*
 * Opens the grayscale editor for a volume by building a model, view model and view, then swapping
 * the current workspace layout for that editor view. Execute removes the current workspace and the
 * first bottom-dock view, pauses the workflow, and registers the editor. A restore delegate that
 * reverses those steps is then placed in a CallbackWrapper the editor model already holds, so the
 * editor can put the layout back later. If any step fails, the layout is restored at once, the
 * error is logged and a message is shown, and nothing is thrown to the caller.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Business.Common.Contracts.Capabilities;
using Evvovik.Sidexis.Business.Common.Contracts.ConfirmMessage;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.Workflow;
using Evvovik.GrayScaleEditor.Properties;
using Evvovik.GrayScaleEditor.ViewModels;
using Evvovik.GrayScaleEditor.Models;
using Evvovik.GrayScaleEditor.Views;
using Evvovik.Sidexis.Presentation.Common.MediaWorkspace;
using VelnoLin.Presentation.Model.Contracts.MediaFrame;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Business.Model.Contracts.Events;
using VelnoLin.Tools.Context;

// ReSharper disable once CheckNamespace
namespace Evvovik.GrayScaleEditor
{
    internal sealed class GrayScaleAdjusterCapability : IGrayScaleAdjusterCapability
    {
        #region Fields

        private readonly ILogger _logger;
        private readonly IConfirmMessageController _confirmMessageController;
        private readonly IWorkflowManager _workflowManager;
        private readonly ILayoutManager _layoutManager;
        private readonly IHelpManager _helpManager;
        private readonly ISidexisMediaFrameFactory _sidexisMediaFrameFactory;
        private readonly IMediaFrameViewModelFactory _mediaFrameViewModelFactory;
        private readonly ChangeViewContextMenuHelper _changeViewContextMenuHelper;
        private IUIDispatcherContext _dispatcherContext;

        #endregion

        #region Constructors

        public GrayScaleAdjusterCapability(ILoggerService loggerService, IConfirmMessageController confirmMessageController,
                                           IWorkflowManager workflowManager, ILayoutManager layoutManager, ISidexisMediaFrameFactory sidexisMediaFrameFactory,
                                           IMediaFrameViewModelFactory mediaFrameViewModelFactory, ChangeViewContextMenuHelper changeViewContextMenuHelper, 
                                           IHelpManager helpManager, IUIDispatcherContext dispatcherContext)
        {
            // The logger is keyed by the runtime type of this instance.
            _logger = loggerService.GetLogger(GetType());
            _confirmMessageController = confirmMessageController;
            _workflowManager = workflowManager;
            _layoutManager = layoutManager;
            _helpManager = helpManager;
            _sidexisMediaFrameFactory = sidexisMediaFrameFactory;
            _mediaFrameViewModelFactory = mediaFrameViewModelFactory;
            _changeViewContextMenuHelper = changeViewContextMenuHelper;
            _dispatcherContext = dispatcherContext;
        }

        #endregion

        #region IGrayScaleAdjusterCapability interface

        /// <summary>
        /// Read once per Execute and copied into the new view model, so a later change affects only
        /// editor sessions opened afterwards.
        /// </summary>
        public bool IsUsedAsTool { get; set; }

        #endregion

        #region ICapability interface

        /// <summary>
        /// Gets the unique Id of the capability
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Gets the description of the capability
        /// </summary>
        public string Description => Resources.Description;

        /// <summary>
        /// canExecute for ICapability
        /// </summary>
        /// <returns></returns>
        public bool CanExecute([CanBeNull] IVolumeModel inputValue) => inputValue != null;

        /// <summary>
        /// Executes the capability.
        /// </summary>
        public void Execute(IVolumeModel volume, ProcessingToken<IVolumeModel> processingToken)
        {
            try
            {
                // new callback wrapper, wrap instance later:
                var callback = new CallbackWrapper();

                // The wrapper's Callback is still null at this point; the model gets the same
                // instance, which only carries the restore delegate after the layout swap below
                // succeeds.
                var grayscaleEditorModel = new GrayScaleEditorModel(_sidexisMediaFrameFactory, _changeViewContextMenuHelper, volume, processingToken, callback);
                var grayscaleEditorViewModel = new GrayScaleEditorViewModel(grayscaleEditorModel, _mediaFrameViewModelFactory, volume){IsUsedAsTool = IsUsedAsTool};

                var view = new GrayScaleEditorView(grayscaleEditorViewModel);


                var layoutableView = new LayoutableView(view, ContextCategory.AllViewsWithout3DArea, _helpManager);
                layoutableView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty, Help.OnlineHelpUrl);
                // Both the workspace and the first bottom-dock view are captured before teardown
                // so the resetter can re-register exactly these; bottomDockView is null when no
                // view is registered in that category, and only one such view is handled.
                var currentWorkspace = _layoutManager.CurrentWorkspace;
                var bottomDockView = _layoutManager.GetRegisteredViewsByCategory(ContextCategory.DocumentWorkspacesBottomDock).FirstOrDefault();

                // Undoes the teardown in reverse order and ignores its argument. It enables the
                // workflow whenever it is off at reset time, even if it was already off before
                // Execute ran.
                Action<object> workspaceResetter = data =>
                {
                    _layoutManager.TryUnregisterView(layoutableView);

                    if (bottomDockView != null)
                    {
                        _layoutManager.RegisterView(bottomDockView);
                    }
                    _layoutManager.TryRegisterView(currentWorkspace);

                    if (!_workflowManager.IsWorkflowEnabled)
                    {
                        _workflowManager.EnableWorkflow();
                    }
                };

                // Order matters: the workflow is paused and the existing views removed before the
                // editor view is registered in their place.
                try
                {
                    if (_workflowManager.IsWorkflowEnabled)
                    {
                        _workflowManager.DisableWorkflow();
                    }
                    _layoutManager.TryUnregisterView(currentWorkspace);
                    if (bottomDockView != null)
                    {
                        _layoutManager.UnregisterView(bottomDockView);
                    }
                    _layoutManager.TryRegisterView(layoutableView);
                    // Assigned last, so the model's callback can only trigger a restore once the
                    // editor is actually in place.
                    callback.Callback = workspaceResetter;

                }
                catch
                {
                    // Undoes whatever part of the swap already ran, then rethrows so the outer
                    // catch logs the error and shows the message.
                    workspaceResetter(null);
                    throw;
                }
            }
            catch (Exception e)
            {
                // The exception is swallowed here; the caller of Execute only sees the logged
                // error and the confirm message.
                _logger.ErrorFormat("While executing the capability of type {0} an error occurred: {1}", GetType().FullName, e);
                _confirmMessageController.Show(new ConfirmMessage(Resources.OpenGrayScaleEditorErrorMessage, Resources.HelpTitle, false));

            }
        }
        #endregion
        
    }
}
