/*
 * Hosts a WPF view whose view model is held in DataContext. Each time the indication text changes,
 * it asks the command of every button view model in the first and further snippet collection views
 * to raise CanExecuteChanged, so their can-execute state is re-checked against the new text.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Shell.Contracts;
using Evvovik.Exposure.Client.ViewModels;
using System.Linq;
using System.Windows.Controls;

namespace Evvovik.Exposure.Client.Views
{
    /// <summary>
    /// Interaktionslogik für RealIndicationView.xaml
    /// </summary>
    public partial class RealIndicationView : UserControl
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="RealIndicationView"/> class.
        /// </summary>
        public RealIndicationView()
        {
            InitializeComponent();
        }

        #region Properties
        /// <summary>
        /// Reads DataContext with "as", so this returns null whenever DataContext holds some other
        /// type.
        /// </summary>
        public RealIndicationViewModel ViewModel
        {
            get => DataContext as RealIndicationViewModel;
            set => DataContext = value;
        }
        #endregion

        #region Event Handlers
        private void HandleIndicationTextChanged(object sender, TextChangedEventArgs e)
        {
            if (ViewModel is not null)
            {
                // A null SnippetViewHelper gives an empty sequence, and OfType drops view items
                // that are not ButtonViewModel.
                var aggregatedSnippets = ViewModel.SnippetViewHelper?.FirstTextSnippets.View.OfType<ButtonViewModel>() ?? Enumerable.Empty<ButtonViewModel>();
                // The first snippets come before the further ones; "using" disposes the enumerator
                // when the handler exits.
                using var command = aggregatedSnippets.Concat(ViewModel?.SnippetViewHelper?.MoreTextSnippets.View.OfType<ButtonViewModel>() ?? Enumerable.Empty<ButtonViewModel>()).GetEnumerator();
                while (command.MoveNext())
                    command.Current.Command?.RaiseCanExecuteChanged();
            }
        }
        #endregion
    }
}
