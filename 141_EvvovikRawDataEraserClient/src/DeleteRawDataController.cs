using System.ComponentModel;
using Evvovik.RawDataEraser.Client.ViewInterfaces;
using Evvovik.RawDataEraser.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Help;
using VelnoLin.Shell.Contracts;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.Settings;
using VelnoLin.Shell.Settings;
using VelnoLin.Tools.Context;

namespace Evvovik.RawDataEraser.Client
{
    using Resources = Evvovik.RawDataEraser.Resources.Properties.Resources;

    /// <summary>
    ///     Provides a controller to the <see cref="IDeleteRawDataView"/> view.
    /// </summary>
    public sealed class DeleteRawDataController
    {
        #region fields

        private readonly IDeleteRawDataViewModel _viewModel;
        private readonly IDeleteRawDataModel _model;
        private readonly IDeleteRawDataView _view;
        private readonly IHelpManager _helpManager;

        #endregion

        #region constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="DeleteRawDataController"/> class.
        /// </summary>
        /// <param name="settingsManager">
        ///     Provides access to the settings of the module.
        /// </param>
        /// <param name="viewModel">
        ///     The view model of the <paramref name="view"/>.
        /// </param>
        /// <param name="view">
        ///     The associated view.
        /// </param>
        /// <param name="model">
        ///     The model data of this module.
        /// </param>
        public DeleteRawDataController(ISettingsManager settingsManager, IDeleteRawDataView view, IDeleteRawDataViewModel viewModel, IDeleteRawDataModel model, IHelpManager helpManager)
        {
            _viewModel = viewModel;
            _model = model;
            _view = view;
            _helpManager = helpManager;

            // The content calls back into this controller to create the view and to save and load
            // the configuration.
            Content = new Content(GetView, SaveConfiguration, LoadConfiguration, null);

            // Register the module for the settings interface.
            settingsManager.GetSection("UiWorkspaceSelect_General").AddCategory("DeleteRawDataCategory", Resources.Config_DeleteRawDataMenuEntry, 30, null, Content, null, false);
        }

        #endregion

        #region properties

        /// <summary>
        ///     Gets the settings content.
        /// </summary>
        public IContent Content { get; }

        #endregion

        #region methods

        private object GetView()
        {
            // The view and the model are attached each time the view is requested, so they are in
            // place before the help registration and before the view is returned.
            _view.ViewModel = _viewModel;

            // Add model. The interaction with the model is done in the view model.
            _viewModel.Model = _model;

            // Removing the handler before adding it keeps exactly one subscription when the
            // settings dialog requests the view more than once, so each change is reported only
            // once.
            _viewModel.PropertyChanged -= this.HandleViewModelPropertyChanged;
            _viewModel.PropertyChanged += this.HandleViewModelPropertyChanged;

            // Add help
            var layoutableView = new LayoutableView(_view, ContextCategory.System, _helpManager);
            layoutableView.RegisterContextHelp(Help.HelpFilename, Resources.HelpTitle, string.Empty, Help.OnlineHelpUrl);

            return layoutableView.View;
        }

        private void HandleViewModelPropertyChanged(object sender, PropertyChangedEventArgs args)
        {
            // A change in the modified state refreshes the error and the modified flag together,
            // so the dialog never shows a stale error next to a new modified state.
            if (args.PropertyName == nameof(IDeleteRawDataViewModel.IsModified))
            {
                Content.ValidationError = _viewModel.IsModified ? _viewModel.Error : string.Empty;
                Content.IsModified = _viewModel.IsModified;
            }
            else if (args.PropertyName == "Error")
            {
                // An error is forwarded only while the page has unsaved changes. An unmodified
                // page reports an empty error, so the dialog is not blocked by values the user has
                // not edited.
                Content.ValidationError = _viewModel.IsModified ? _viewModel.Error : string.Empty;
            }
        }

        private void LoadConfiguration(IContent content)
        {
            // The view model is reached through the view that the content holds. Before the view
            // has been created, every step yields null and nothing is loaded.
            IDeleteRawDataView deleteRawDataView = Content?.View as IDeleteRawDataView;
            IDeleteRawDataViewModel deleteRawDataViewModel = deleteRawDataView?.ViewModel;

            deleteRawDataViewModel?.LoadConfiguration();
        }

        private void SaveConfiguration(IContent content)
        {
            // Saving is skipped when the content has no view of this type or the view has no view
            // model yet.
            if (Content?.View is not IDeleteRawDataView { ViewModel: { } } deleteRawDataView)
            {
                return;
            }

            deleteRawDataView.ViewModel.SaveConfiguration();
        }

        #endregion
    }
}
