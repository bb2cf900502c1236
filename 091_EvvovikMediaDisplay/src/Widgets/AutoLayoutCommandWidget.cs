/*
 * Toggle widget that shows and flips the AutoRequestLayout flag of a light desk workspace model.
 * ContextChanged moves the property listener from the old context to the new one, and the listener
 * calls UpdateWidgetCommand whenever AutoRequestLayout changes. ExecuteCommand also calls
 * UpdateWidgetCommand after its own toggle. Clone gives each copy a listener of its own from the
 * supplied factory.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Shell.Widgets.CommandWidgets;
using VelnoLin.Shell.Widgets.Contracts;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using Evvovik.Business.MediaDisplay;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;

namespace Evvovik.MediaDisplay.Widgets
{
    public partial class AutoLayoutCommandWidget : ToggleCommandWidgetModelBase<IMediaWorkspaceModel>
    {
        /// <summary>
        /// Factory called by Clone so copies never share one listener instance.
        /// </summary>
        private readonly Func<INotifyPropertyChangedListener> _getNewPropertyChangedListener;
        private INotifyPropertyChangedListener _notifyPropertyChangedListener;

        /// <summary>
        /// Reads false for a null context or any context that is not a LightDeskWorkspaceModel.
        /// </summary>
        public override bool IsChecked => (Context as LightDeskWorkspaceModel)?.AutoRequestLayout ?? false;

        /// <inheritdoc />
        public override IWidgetModel<IMediaWorkspaceModel> Clone()
        {
            var widget = (AutoLayoutCommandWidget) base.Clone();
            // A separate listener per clone keeps Detach on one copy from removing another copy's
            // subscriptions.
            widget._notifyPropertyChangedListener = _getNewPropertyChangedListener();

            return widget;
        }

        /// <inheritdoc />
        public override bool IsReadyForContext(IMediaWorkspaceModel context)
        {
            return base.IsReadyForContext(context) && context is LightDeskWorkspaceModel;
        }

        /// <inheritdoc />
        public override IEnumerable<Type> AcceptableContextTypes => new[] {typeof(LightDeskWorkspaceModel), };
        
        /// <inheritdoc />
        protected override void ContextChanged(IMediaWorkspaceModel? oldValue, IMediaWorkspaceModel? newValue)
        {
            // Detach runs before attach so only the current context is watched; a context that is
            // not a light desk model becomes null through the cast and gets no subscription.
            DetachEvents(oldValue);
            AttachEvents(newValue as ILightDeskWorkspaceModel);
        }
        
        /// <inheritdoc />
        protected override bool CanExecuteCommand()
        {
            return true;
        }
        
        /// <inheritdoc />
        protected override void ExecuteCommand()
        {
            if (Context is LightDeskWorkspaceModel lightDeskWorkspaceModel)
            {
                // Flipping the flag also raises the watched property change, so the listener may
                // call UpdateWidgetCommand as well.
                lightDeskWorkspaceModel.AutoRequestLayout = !lightDeskWorkspaceModel.AutoRequestLayout;
                UpdateWidgetCommand?.InvokeIfNotNull();
            }
        }

        private void AttachEvents(ILightDeskWorkspaceModel mediaWorkspaceModel)
        {
            if (mediaWorkspaceModel is not null)
            {
                // Watches only AutoRequestLayout, so other property changes on the model do not
                // trigger UpdateWidgetCommand.
                _notifyPropertyChangedListener.Attach(mediaWorkspaceModel, () => mediaWorkspaceModel.AutoRequestLayout , () =>
                {
                    UpdateWidgetCommand?.InvokeIfNotNull();
                });
            }
        }

        private void DetachEvents(IMediaWorkspaceModel mediaWorkspaceModel)
        {
            // A null old context is skipped, which covers the first assignment.
            mediaWorkspaceModel.InvokeOnInstanceIfNotNull(workspaceModel =>
            {
                _notifyPropertyChangedListener.Detach(workspaceModel);
            });
        }
    }
}
