using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Interaction.Extensions;
using VelnoLin.Shell.Widgets.Contracts;

namespace VelnoLin.Shell.Widgets.CommandWidgets
{
    /// <summary>
    /// Base of the toolbar toggles that turn a media frame interaction (a tool such as a measurement) on and off.
    /// The context is the interaction host of the current workspace, which hands the interaction on to its frames;
    /// the frames themselves are no context of their own, so the toggle is offered once per workspace. The toggle
    /// is checked while the host's interaction is one of <typeparamref name="TInteraction"/>.
    /// </summary>
    public abstract class InteractionToggleCommandWidgetBase<TInteraction> : ToggleCommandWidgetModelBase<IInteractionHost>
        where TInteraction : IInteraction, new()
    {
        protected InteractionToggleCommandWidgetBase(string id, WidgetCategoryModel category)
            : base(id, category)
        {
        }

        public override bool IsChecked => Context.IsSetTo<TInteraction>();

        public override bool IsReadyForContext(IInteractionHost context)
        {
            return base.IsReadyForContext(context) && !(context is IMediaFrameModel);
        }

        protected override bool CanExecuteCommand()
        {
            return Context.CanToggle<TInteraction>();
        }

        protected override void ExecuteCommand()
        {
            Context.Toggle<TInteraction>();
        }

        protected override void ContextChanged(IInteractionHost oldValue, IInteractionHost newValue)
        {
            base.ContextChanged(oldValue, newValue);

            // The host's interaction also changes without this widget (another tool, Escape, a finished
            // measurement), so the toggle follows the host.
            if (oldValue is INotifyPropertyChanged oldHost)
            {
                oldHost.PropertyChanged -= HandleHostPropertyChanged;
            }

            if (newValue is INotifyPropertyChanged newHost)
            {
                newHost.PropertyChanged += HandleHostPropertyChanged;
            }
        }

        private void HandleHostPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (string.IsNullOrEmpty(e?.PropertyName) || e.PropertyName == nameof(IInteractionHost.Interaction))
            {
                RaisePropertyChanged(nameof(IsChecked));
                UpdateWidgetCommand?.Invoke();
            }
        }
    }
}
