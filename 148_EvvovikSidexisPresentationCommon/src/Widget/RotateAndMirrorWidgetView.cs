using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Contracts.ContextMenu;
using System.Windows.Controls.Primitives;
using VelnoLin.Shell.Widgets.ButtonWidget;
using ContextMenu = System.Windows.Controls.ContextMenu;


namespace Evvovik.Sidexis.Presentation.Common.Widget
{
    /// <summary>
    /// Represents a view for a rotate or mirror widget that allows users to rotate or flip frames horizontally or vertically.
    /// </summary>
    public class RotateAndMirrorWidgetView : ButtonWidgetView
    {
       
        /// <summary>
        /// Initializes a new instance of the <see cref="RotateAndMirrorWidgetView"/> type. 
        /// </summary>
        public RotateAndMirrorWidgetView()
        {
        }

        /// <summary>
        /// Fired if the user clicks the widgets UI element.
        /// </summary>
        protected override void OnClick()
        {
            base.OnClick();

            // Without a context menu there is nothing to open or run, so the click does nothing
            // beyond the base handling.
            if (this.ContextMenu != null)
            {
                // The menu is placed at this button and shares its data context, so item bindings
                // resolve against the same view model.
                this.ContextMenu.PlacementTarget = this;
                this.ContextMenu.DataContext = this.DataContext;
                // Only with two or more entries is a menu opened; a single entry is run directly
                // without showing a menu.
                if (this.ContextMenu.Items.Count > 1)
                {
                    foreach (object entry in this.ContextMenu.Items)
                    {
                        //Initial trigger update required since binding for IsEnabled is set onDemand and won't get updated if binding is initially null when PropertyChanged initially raised.
                        (entry as ContextMenuItem)?.TriggerUpdate();
                    }

                    // Every entry has had its trigger refreshed before the menu opens, so enabled
                    // states reflect the current frame.
                    this.ContextMenu.IsOpen = true;
                }
                else if (this.ContextMenu.Items.Count == 1)
                {
                    ContextMenuItem mainItem = this.ContextMenu.Items[0] as ContextMenuItem;
                    ICommand command = mainItem?.Command;

                    // The sole entry runs only if its command allows it right now; a disabled
                    // action is silently ignored.
                    if (command != null && command.CanExecute(null))
                    {
                        command.Execute(null);

                    }
                }
            }
        }
    }
}
