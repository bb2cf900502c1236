using System;
using System.ComponentModel;

namespace Evvovik.PatientManagement.ViewModel
{
    public sealed partial class PatientCardViewModel : IDisposable, INotifyPropertyChanged
    {
    }
}
