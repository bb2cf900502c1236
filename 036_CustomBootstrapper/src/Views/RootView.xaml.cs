/*
 * Code-behind for the main installer window. The constructor binds the RootViewModel and picks the
 * UI language before InitializeComponent. It then hands the window handle to the view model and
 * loads the readme. The handlers switch the content area between the preview image, the EULA and
 * the readme, with the two toggle buttons kept mutually exclusive. Other handlers open help files
 * and links, let the window be dragged with the mouse and change the language at runtime. Loading
 * the window closes the Burn splash screen, and closing it shuts down the dispatcher, which ends
 * the loop in ViewerBootstrapperApplication.Run.
 */
namespace CustomBootstrapper.Views
{
    using System.Diagnostics;
    using System.IO;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;
    using System.Windows.Data;
    using System.Windows.Documents;
    using System.Windows.Forms;
    using System.Windows.Input;
    using System.Windows.Interop;
    using CustomBootstrapper.Strings;
    using CustomBootstrapper.Tools;
    using CustomBootstrapper.ViewModels;
    using VelnoLin.Fundamentals;
    using Button = System.Windows.Controls.Button;
    using DataFormats = System.Windows.DataFormats;

    /// <summary>
    /// Interaction logic for RootView.xaml
    /// </summary>
    public partial class RootView
    {
        public RootView(RootViewModel viewModel)
        {
            DataContext = viewModel;

            Loaded += (sender, e) => ViewerBootstrapperApplication.Model.Engine.CloseSplashScreen();
            // InvokeShutdown makes Dispatcher.Run in ViewerBootstrapperApplication.Run return, so
            // the engine quits once the window closes.
            Closed += (sender, e) => Dispatcher.InvokeShutdown();

            // Runs before InitializeComponent so that Strings.Resources already has the chosen
            // culture when the XAML is loaded.
            InitializeLanguage(viewModel);

            InitializeComponent();

            // EnsureHandle creates the Win32 handle without showing the window, so the view model
            // gets a valid handle before Show is called.
            viewModel.ViewWindowHandle = new WindowInteropHelper(this).EnsureHandle();

            UpdateReadmeControl();
        }

        private static void InitializeLanguage(RootViewModel viewModel)
        {
            // Items are matched on the three-letter ISO language name only, so a current culture
            // of de-AT matches any German item whatever its region. If nothing matches, the first
            // item is used, and First throws if the list is empty.
            var ci = viewModel.LanguageItems.FirstOrDefault(x => x.CultureInfo.ThreeLetterISOLanguageName == System.Globalization.CultureInfo.CurrentCulture.ThreeLetterISOLanguageName);

            if (ci == null)
                ci = viewModel.LanguageItems.First();

            Strings.Resources.Culture = ci.CultureInfo;
            viewModel.SelectedLanguageItem = ci;
        }

        private void UpdateReadmeControl()
        {
            // The readme path comes from a localized resource string, so each language can point
            // to its own file. A relative path resolves against the working directory, and a
            // missing file leaves the control's content unchanged.
            var path = Strings.Resources.Hyperlink_Readme;
            if (File.Exists(path))
            {
                var stream = new MemoryStream(File.ReadAllBytes(path));
                ReadmeControl.NavigateToStream(stream);
            }
        }

        private void Hyperlink_OnRequestNavigate(object sender, System.Windows.Navigation.RequestNavigateEventArgs e)
        {
            var html = (Hyperlink)sender;
            var URI = html.NavigateUri.ToString();
            // Handled is set so the hyperlink does not also try to navigate inside the window.
            Process.Start(URI);
            e.Handled = true;
        }

        private void Readme_OnClick(object sender, RoutedEventArgs e)
        {
            StartProcess(Strings.Resources.Hyperlink_Readme);
        }

        private void Manual_OnClick(object sender, RoutedEventArgs e)
        {
            // The relative help path is built from the culture's two-letter code; for German it
            // becomes S4Viewer\Evvovik\SIDEXIS4\Help\de\Sidexis 4.pdf.
            StartProcess($"S4Viewer\\Evvovik\\SIDEXIS4\\Help\\{Strings.Resources.Culture.TwoLetterISOLanguageName}\\Sidexis 4.pdf");
        }

        private void StartProcess(string path)
        {
            // The help popup is closed first, even when the file does not exist; a missing file is
            // skipped without any message.
            PART_HelpPopup.SetValue(System.Windows.Controls.Primitives.Popup.IsOpenProperty, false);
            if (File.Exists(path))
            {
                Process.Start(path);
            }
        }

        private void EulaToogleBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (toggleButton != null)
            {
                if (toggleButton.IsChecked.HasValue && toggleButton.IsChecked.Value)
                {
                    PreviewImage.Visibility = Visibility.Hidden;
                    CloseDocumentBtn.Visibility = Visibility.Visible;
                    EulaControl.Visibility = Visibility.Visible;
                    ReadmeControl.Visibility = Visibility.Hidden;

                    // Setting IsChecked in code does not raise Click, so the other toggle's
                    // handler does not run and the panels set above stay as they are.
                    ReadmeToogleBtn.IsChecked = false;
                }
                else
                {
                    PreviewImage.Visibility = Visibility.Visible;
                    CloseDocumentBtn.Visibility = Visibility.Hidden;
                    EulaControl.Visibility = Visibility.Hidden;
                    ReadmeControl.Visibility = Visibility.Hidden;
                }
            }
        }

        private void ReadMeToogleBtn_OnClick(object sender, RoutedEventArgs e)
        {
            var toggleButton = sender as System.Windows.Controls.Primitives.ToggleButton;
            if (toggleButton != null)
            {
                if (toggleButton.IsChecked.HasValue && toggleButton.IsChecked.Value)
                {
                    PreviewImage.Visibility = Visibility.Hidden;
                    CloseDocumentBtn.Visibility = Visibility.Visible;
                    EulaControl.Visibility = Visibility.Hidden;
                    ReadmeControl.Visibility = Visibility.Visible;

                    // Same mutual exclusion as in the EULA handler: unchecking the EULA toggle in
                    // code does not trigger its Click handler.
                    EulaToogleBtn.IsChecked = false;
                }
                else
                {
                    PreviewImage.Visibility = Visibility.Visible;
                    CloseDocumentBtn.Visibility = Visibility.Hidden;
                    EulaControl.Visibility = Visibility.Hidden;
                    ReadmeControl.Visibility = Visibility.Hidden;
                }
            }
        }

        private void Root_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                // DragMove throws unless the left button is pressed, hence the check above.
                DragMove();
            }
        }

        private void CloseDocumentBtn_Click(object sender, RoutedEventArgs e)
        {
            PreviewImage.Visibility = Visibility.Visible;
            CloseDocumentBtn.Visibility = Visibility.Hidden;
            EulaControl.Visibility = Visibility.Hidden;
            ReadmeControl.Visibility = Visibility.Hidden;

            // Both toggles are reset so that their state matches the preview image now shown.
            EulaToogleBtn.IsChecked = false;
            ReadmeToogleBtn.IsChecked = false;
        }

        private void PART_LanguagePopup_OnSelectionChanged(object sender, System.Windows.Controls.SelectionChangedEventArgs e)
        {
            if (e?.AddedItems == null)
                return;

            var languageItem = e.AddedItems.OfType<LanguageItem>().FirstOrDefault();
            if (languageItem != null)
            {
                ((RootViewModel)DataContext).SelectedLanguageItem = languageItem;
                // Parent turns a specific culture into its neutral one, for example de-DE into de.
                // The resource provider is refreshed afterwards so bound strings are re-read.
                CultureResources.ChangeCulture(languageItem.CultureInfo.Parent);
                if( this.FindResource("Resources") is ObjectDataProvider objectDataProvider)
                    objectDataProvider.Refresh();

                PART_LanguagePopup.IsChecked = false;

                // Runs after the culture change so that the EULA and readme are reloaded for the
                // new language.
                EulaControl.Update();

                UpdateReadmeControl();
            }
        }
    }
}
