/*
 * Handles two interactions for a WPF settings view whose DataContext is the view model. Each time
 * the view becomes visible, keyboard focus moves to the Name_tb text box. A delete button inside a
 * row template finds its enclosing ItemsControl and Grid, reads the item's Guid from a label, and
 * removes the matching item from one of the view model's four row collections.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Threading;

namespace Evvovik.Presentation.SiteManagement
{
    public partial class SiteSettingsConfigView : Evvovik.Presentation.SiteManagement.Contracts.ISiteSettingsConfigView
    {

        public SiteSettingsConfigView()
        {
            InitializeComponent();

            IsVisibleChanged += SiteSettings_IsVisibleChanged;
        }

        #region properties

        /// <summary>
        /// The getter uses an as-cast, so it returns null when DataContext holds any other type.
        /// </summary>
        public Contracts.ISiteSettingsConfigViewModel ViewModel
        {
            get { return DataContext as Contracts.ISiteSettingsConfigViewModel; }
            set { DataContext = value; }
        }

        #endregion

        #region public methods

        /// <summary>
        /// Recurses up the visual tree and returns the nearest ancestor of type T, or null at the
        /// root; the child itself is never tested.
        /// </summary>
        public static T FindParent<T>(DependencyObject child) where T : DependencyObject
        {
            var parentObject = VisualTreeHelper.GetParent(child);

            if (parentObject == null)
                return null;

            var parent = parentObject as T;

            return parent ?? FindParent<T>(parentObject);
        }

        #endregion

        #region internal methods

        internal void SiteSettings_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Acts only when the view becomes visible; queuing at ContextIdle lets higher-priority
            // work such as layout run before focus is set.
            if (!(bool)e.NewValue) return;
            Dispatcher.BeginInvoke(
                DispatcherPriority.ContextIdle, new Action(
                delegate ()
                {
                    Name_tb.Focus();
                }));
        }
        #endregion

        private void DeleteButton_OnClick(object sender, RoutedEventArgs e)
        {
            var rowControl = FindParent<ItemsControl>(sender as Button);
            // The Label named "Id" in the nearest enclosing Grid holds the item key; if its text
            // is not a valid Guid, the Guid constructor below throws FormatException.
            var id = FindParent<Grid>(sender as Button).Children.OfType<Label>()
                .Where(child => child.Name == "Id")
                .Select(child => child.Content.ToString())
                .FirstOrDefault();

            if (id == null)
                return;

            var currentId = new System.Guid(id);
            // Control names run one ahead of the collections: "Row1" maps to Row0 and "Row4" to
            // Row3, while any other name removes nothing.
            switch (rowControl.Name)
            {
                case "Row1":
                    {
                        var toDelete =
                            ViewModel.Row0.FirstOrDefault(x => x.Id == currentId);
                        ViewModel.Row0.Remove(toDelete);
                        break;
                    }
                case "Row2":
                    {
                        var toDelete =
                            ViewModel.Row1.FirstOrDefault(x => x.Id == currentId);
                        ViewModel.Row1.Remove(toDelete);
                        break;
                    }
                case "Row3":
                    {
                        var toDelete =
                            ViewModel.Row2.FirstOrDefault(x => x.Id == currentId);
                        ViewModel.Row2.Remove(toDelete);
                        break;
                    }
                case "Row4":
                    {
                        var toDelete =
                            ViewModel.Row3.FirstOrDefault(x => x.Id == currentId);
                        ViewModel.Row3.Remove(toDelete);
                        break;
                    }
            }
        }
    }
}
