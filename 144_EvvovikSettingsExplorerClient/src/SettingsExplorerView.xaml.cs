/*
 * Watches two content presenters and, whenever either one's Content changes, checks the type and
 * assembly version of the new view and then restyles or rearranges its visual tree in place. The
 * constructor attaches a value-changed handler to each presenter's Content property. Unloaded
 * detaches both handlers, and Loaded detaches and then reattaches them. The first presenter's
 * handler moves a titled DockPanel into a new two-row grid, stacks the filter controls vertically
 * and wraps a data grid in a border. The second handler only sets sizes, fonts and brushes. Both
 * handlers reach children by index, so they depend on the exact child order of the hosted view.
 */
using System;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Shell.Contracts.Help;

namespace Evvovik.SettingsExplorer.Client
{
    /// <summary>
    /// Interaction logic for SettingsExplorerView.xaml
    /// </summary>
    public partial class SettingsExplorerView : UserControl, ISupportsHelp
    {
        /// <summary>
        /// Created once per instance and returned unchanged by GetContentId.
        /// </summary>
        private readonly Guid _id;
        private readonly ILogger _logger;

        public SettingsExplorerView(
            SettingsExplorerViewModel viewModel,
            ILoggerService loggerService)
        {
            // DataContext and ViewModel both hold the view model that was passed in.
            DataContext = viewModel;
            _id = Guid.NewGuid();
            ViewModel = viewModel;
            // InitializeComponent creates _contentPresenter and _contentPresenter2, so
            // AddContentHandlers must run after it.
            InitializeComponent();

            // Loaded detaches before it attaches, so the constructor's subscription is not
            // doubled. Example: the constructor adds one handler, and the first Loaded removes it
            // and adds one back. After Unloaded and a second Loaded, the removal finds nothing and
            // the add leaves exactly one handler.
            AddContentHandlers();
            Unloaded += (s, e) => RemoveContentHandlers();
            Loaded += (s, e) =>
            {
                RemoveContentHandlers();
                AddContentHandlers();
            };

            _logger = loggerService.GetLogger(this.GetType());
        }

        /// <summary>
        /// Logs the new content's assembly-qualified type name and its assembly version. It
        /// restyles only when the type name starts with the given prefix and the version is at most
        /// 4.5.
        /// </summary>
        private void ContentPropertyChanged2(object sender, EventArgs e)
        {
            var viewType = _contentPresenter2.Content?.GetType();
            var viewAssembly = viewType?.Assembly;
            Version? version = viewAssembly?.GetName()?.Version;

            // An assembly-qualified name begins with the namespace-qualified type name, so
            // StartsWith matches that type, or any type whose name extends the prefix.
            var viewModel = _contentPresenter2.Content?.GetType()?.AssemblyQualifiedName;
            _logger.Info($"SettingsExplorerView: {viewModel} Version: {version?.ToString()}");
            if (viewModel?.StartsWith(@"Evvovik.Api.Planning.V5.Internal.Settings.SidexisStartupSettingsView") == true)
            {
                // Major is compared first, so 3.9, 4.5 and 2.0 pass, while 4.6 does not.
                if (version.Major < 4 || (version.Major == 4 && version.Minor <= 5))
                {
                    // The expected path is content UserControl, then its Grid, then the grid's
                    // first child as a Border. Any mismatch along the way leaves settings null and
                    // changes nothing.
                    var settings = ((_contentPresenter2.Content as UserControl)?.Content as Grid)?.Children[0] as Border;
                    if (settings != null)
                    {
                        settings.Width = 350;
                        settings.VerticalAlignment = VerticalAlignment.Stretch;
                        settings.Padding = new Thickness(20);
                        // TryFindResource returns null for a missing key, and that null is
                        // assigned as the background.
                        settings.Background = TryFindResource(@"UIControls_ColorBrush_StyleColor3") as Brush;
                        var grid = settings.Child as Grid;
                        if (grid != null)
                        {
                            // Children 0 to 3 are read by direct index, so the inner grid must
                            // hold at least four children.
                            if (grid.Children[0] is TextBlock caption)
                            {
                                caption.FontFamily = TryFindResource(@"UIControls_ControlFontFamily") as FontFamily;
                                caption.FontSize = 14;
                                caption.Foreground = TryFindResource(@"UIControls_ColorBrush_StyleColor4") as Brush;
                            }

                            var headline = grid.Children[1] as TextBlock;
                            if (headline != null)
                            {
                                headline.FontSize = 14;
                                headline.FontFamily = TryFindResource(@"UIControls_ControlFontFamily") as FontFamily;
                                headline.Foreground = TryFindResource(@"UIControls_ColorBrush_StyleColor4") as Brush;
                            }

                            // The third child is accepted as any Control and fixed at 75 by 32.
                            var description = grid.Children[2] as Control;
                            if (description != null)
                            {
                                description.Width = 75;
                                description.Height = 32;
                            }

                            if (grid.Children[3] is TextBlock siteConfigurationType)
                            {
                                siteConfigurationType.TextWrapping = TextWrapping.Wrap;
                                siteConfigurationType.Margin = new Thickness(0, 10, 0, 0);
                                siteConfigurationType.Foreground = TryFindResource(@"UIControls_ColorBrush_StyleColor5") as Brush;
                                siteConfigurationType.FontFamily = TryFindResource(@"UIControls_ControlFontFamily") as FontFamily;
                                siteConfigurationType.FontSize = 14;
                                siteConfigurationType.FontWeight = FontWeights.Medium;
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The view is matched when its full type name contains the given text and its assembly's
        /// full name starts with one of two name-and-version prefixes.
        /// </summary>
        private void ContentPropertyChanged(object sender, EventArgs e)
        {
            var viewModel = _contentPresenter.Content?.GetType().FullName;

            if (viewModel != null && viewModel.Contains("DeviceServicesAdministrationView"))
            {
                var assemblyName = _contentPresenter.Content.GetType().Assembly.FullName;
                // Assembly.FullName has the form "Name, Version=..., Culture=...,
                // PublicKeyToken=...". The prefix test therefore accepts only these two versions.
                if (assemblyName.StartsWith("Evvovik.Presentation.DeviceServicesModule, Version=1.4.0.24972")
                    || assemblyName.StartsWith("Evvovik.Presentation.DeviceServicesModule, Version=1.0.23663.0"))
                {
                    var content = (_contentPresenter.Content as UserControl)?.Content as Grid;
                    if (content is not null)
                    {
                        var main = content.Children[0] as Grid;
                        content.ColumnDefinitions[0].MinWidth = 200;

                        var dockPanel = content.Children[1] as DockPanel;
                        // If this return is taken, the column's minimum width has already changed
                        // but nothing else has.
                        if (dockPanel == null)
                        {
                            return;
                        }

                        var titleTextBlock = dockPanel.Children[0] as TextBlock;
                        var scrollViewer = dockPanel.Children[1] as ScrollViewer;
                        // A WPF element can have only one parent, so the title and scroll viewer
                        // are detached here before they are added to the new grid.
                        dockPanel.Children.Remove(titleTextBlock);
                        dockPanel.Children.Remove(scrollViewer);
                        content.Children.Remove(dockPanel);

                        if (scrollViewer != null)
                        {
                            scrollViewer.MaxWidth = 550;

                            // The new grid goes into column 1. Row 0 is sized to the title, and
                            // row 1 takes the remaining height for the scroll viewer.
                            Grid grid = new Grid();
                            Grid.SetColumn(grid, 1);
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Auto) });
                            grid.RowDefinitions.Add(new RowDefinition { Height = new GridLength(1, GridUnitType.Star) });

                            grid.Children.Add(titleTextBlock);
                            titleTextBlock.SetValue(Grid.RowProperty, 0);
                            grid.Children.Add(scrollViewer);
                            scrollViewer.SetValue(Grid.RowProperty, 1);
                            content.Children.Add(grid);
                        }

                        if (main != null)
                        {
                            // The data grid and the footer are taken from main's children at
                            // indexes 1 and 3.
                            var dataGrid = main.Children[1] as DataGrid;
                            var footer = main.Children[3] as Grid;
                            if (footer != null)
                            {
                                var filterContent = footer.Children[0] as StackPanel;
                                if (filterContent != null)
                                {
                                    filterContent.Orientation = Orientation.Vertical;
                                    filterContent.HorizontalAlignment = HorizontalAlignment.Left;
                                    filterContent.MaxWidth = 150;
                                    filterContent.Width = 150;
                                    filterContent.Margin = new Thickness(0, 0, 10, 0);

                                    var scopeControlContent = filterContent.Children[0] as Button;
                                    if (scopeControlContent != null)
                                    {
                                        scopeControlContent.Margin = new Thickness(0, 0, 0, 10);
                                    }

                                    // The refresh button is taken out of the footer before it is
                                    // inserted at the top of the filter stack, because it cannot
                                    // belong to both panels.
                                    var refreshButton = footer.Children[1] as Button;
                                    if (refreshButton != null)
                                    {
                                        refreshButton.VerticalAlignment = VerticalAlignment.Bottom;
                                        footer.Children.Remove(refreshButton);
                                        refreshButton.Margin = new Thickness(0, 0, 0, 10);
                                        filterContent.Children.Insert(0, refreshButton);
                                    }
                                }
                            }

                            // The data grid is removed so that it can be re-parented into the
                            // border. A null dataGrid leaves the border empty.
                            main.Children.Remove(dataGrid);

                            // The border is white at alpha 30 out of 255, which gives a faint
                            // outline.
                            var dataGridBorder = new Border
                            {
                                BorderBrush = new SolidColorBrush(Color.FromArgb(30, 255, 255, 255))
                            };
                            dataGridBorder.BorderThickness = new Thickness(1);
                            dataGridBorder.Margin = new Thickness(0, 0, 0, 10);
                            if (dataGrid != null)
                            {
                                dataGrid.Margin = new Thickness(0);
                                dataGridBorder.Child = dataGrid;
                            }

                            // Inserting at index 1 keeps the data grid's position in the child
                            // order. Grid.Row is set explicitly because a new element defaults to
                            // row 0.
                            main.Children.Insert(1, dataGridBorder);
                            dataGridBorder.SetValue(Grid.RowProperty, 1);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Each handler is bound to the Content property of its own presenter through a
        /// DependencyPropertyDescriptor. The descriptor keeps references to the handlers, and so to
        /// this view, until RemoveContentHandlers runs.
        /// </summary>
        private void AddContentHandlers()
        {
            DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(UserControl))
                .AddValueChanged(_contentPresenter, ContentPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(UserControl))
                .AddValueChanged(_contentPresenter2, ContentPropertyChanged2);
        }

        /// <summary>
        /// Removing a handler that is not registered has no effect. This lets Loaded call this
        /// method unconditionally.
        /// </summary>
        private void RemoveContentHandlers()
        {
            DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(UserControl))
                .RemoveValueChanged(_contentPresenter, ContentPropertyChanged);
            DependencyPropertyDescriptor.FromProperty(ContentProperty, typeof(UserControl))
                .RemoveValueChanged(_contentPresenter2, ContentPropertyChanged2);
        }

        /// <summary>
        /// Returns the identifier generated in the constructor.
        /// </summary>
        public Guid GetContentId()
        {
            return _id;
        }
        
        /// <summary>
        /// This is the same object that was set as DataContext at construction.
        /// </summary>
        public SettingsExplorerViewModel ViewModel { get; }
    }
}
