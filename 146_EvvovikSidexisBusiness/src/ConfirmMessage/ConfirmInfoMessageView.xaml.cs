using System;
using System.Diagnostics;
using System.IO;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Markup;

using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.Sidexis.Business.ConfirmMessage
{
    /// <summary>
    /// Interaction logic for ConfirmInfoMessageView.xaml
    /// </summary>
    public partial class ConfirmInfoMessageView : UserControl
    {
        private readonly ConfirmInfoMessageViewModel _viewModel;

        public ConfirmInfoMessageView(ConfirmInfoMessageViewModel viewModel)
        {
            InitializeComponent();

            // Kept so Loaded can read Message; the XAML bindings go through DataContext instead.
            _viewModel = viewModel;

            DataContext = viewModel;
        }

        private void Hyperlink_Click(object sender, RoutedEventArgs e)
        {
            var link = e.OriginalSource as Hyperlink;
            if (link != null)
            {
                // Hyperlink clicks inside the read-only document bubble up to here, and the target
                // opens with the system's default handler.
                Process.Start(link.NavigateUri.ToString());
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Only text starting with the RTF header goes to the rich text box; anything else is
            // shown as plain wrapped text. A null Message throws here.
            if (_viewModel.Message.StartsWith(@"{\rtf"))
            {
                Bodytext.Visibility = Visibility.Collapsed;
                RichText.Visibility = Visibility.Visible;

                // This Memory Stream is used to get the RTF control
                // to open the RTF text it displays.
                MemoryStream _memoryStream 
                            = new MemoryStream(Encoding.ASCII.GetBytes(_viewModel.Message));

                // This try block is to make sure the Memory Stream 
                // is disposed of properly.
                try
                {
                    // Here, I'm telling the control to load 
                    // the Memory Stream, and the format of
                    // the data being loaded, in this case RTF. 
                    // ASCII Encoding is important here.

                    RichText.Selection
                            .Load(_memoryStream, DataFormats.Rtf);
                }
                finally
                {
                    // I'm disposing of the memory stream, not 
                    // the data it is holding.
                    if (_memoryStream != null)
                    {
                        _memoryStream.Dispose();
                    }
                }
                // Returning here keeps the plain-text branch from hiding the rich text box again.
                return;
            }
            RichText.Visibility = Visibility.Collapsed;
            Bodytext.Visibility = Visibility.Visible;
            Bodytext.Text = _viewModel.Message;
        }
    }
}
