/*
 * Holds one message string for display and raises change notification whenever Initialize or the
 * setter replaces it.
 */
using VelnoLin.Tools.Types;

namespace Evvovik.Presentation.PatientManagement
{
    public class ResultStepViewModel : NotifyPropertyChangedBase
    {
        private string _message;

        public string Message
        {
            get => _message;
            set => CompareSetRaiseProperty(ref _message, value, () => Message);
        }

        public void Initialize(string message)
        {
            Message = message;
        }
    }
}
