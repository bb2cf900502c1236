namespace CustomBootstrapper.Views
{
    using System.IO;
    using System.Text;
    using System.Windows.Controls;
    using System.Windows.Documents;
    using CustomBootstrapper.Strings;
    using DataFormats = System.Windows.DataFormats;

    /// <summary>
    /// Interaction logic for EulaControl.xaml
    /// </summary>
    public partial class EulaControl
    {
        public EulaControl()
        {
            InitializeComponent();

            // Reloaded whenever visibility changes so a language switch made while hidden is shown
            // next time.
            IsVisibleChanged += (sender, args) => Update();
        }

        public void Update()
        {
            // The RTF resource is turned into bytes with the system ANSI code page, which RTF
            // loading expects; loading into a range spanning the whole document replaces all of its
            // contents.
            var eulaStream = new MemoryStream(Encoding.Default.GetBytes(Strings.Resources.EULA));
            new TextRange(EulaTextBox.Document.ContentStart, EulaTextBox.Document.ContentEnd).Load(eulaStream, DataFormats.Rtf);
        }
    }
}
