/*
 * Exposes the view's DataContext as a typed ViewModel property and reports replacements through
 * INotifyPropertyChanged, with the name "ViewModel" supplied by CallerMemberName.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows;
using System.Windows.Controls;
using Evvovik.PatientManagement.Internal;
using Evvovik.PatientManagement.ViewModel;

namespace Evvovik.PatientManagement.View
{
    /// <summary>
    /// Interaction logic for PatientManagementView.xaml
    /// </summary>
    public partial class PatientManagementView : UserControl, INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler? PropertyChanged;

        public PatientManagementView()
        {
            InitializeComponent();
        }

        public PatientManagementViewModel? ViewModel
        {
            // The as cast returns null when DataContext holds any other type, so ViewModel can be
            // null while DataContext is set.
            get { return DataContext as PatientManagementViewModel; }
            set
            {
                // This compares references, so assigning the current object again raises no event.
                if (value != DataContext)
                {
                    DataContext = value;
                    RaisePropertyChanged();
                }
            }
        }

        public string PreferredCategory()
        {
            return HipaaConfigSection.UiWorkspaceSelect_Patient.ToString();
        }

        private void RaisePropertyChanged([CallerMemberName] string? propertyName = null)
        {
            // Copying the delegate to a local keeps the null check and the call on the same
            // invocation list, even if a handler is removed in between.
            PropertyChangedEventHandler? handler = PropertyChanged;
            if (handler == null)
            {
                return;
            }
            handler(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
