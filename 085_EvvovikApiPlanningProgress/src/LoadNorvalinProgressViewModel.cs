/*
 * View model holding the message and hint text for the progress view, both set from resource
 * strings when it is constructed. It implements INotifyPropertyChanged through OnPropertyChanged,
 * which raises PropertyChanged for a given property name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evvovik.Planning.Api.Progress.Annotations;
using Evvovik.Planning.Api.Progress.Properties;

namespace Evvovik.Api.Planning.Progress
{
    public class LoadNorvalinProgressViewModel : INotifyPropertyChanged
    {
        public LoadNorvalinProgressViewModel()
        {
            Message = Resources.LoadingNorvalinSuite;
            Hint = Resources.Hint;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        private string message;
        private string hint;

        public string Message
        {
            get { return message; }
            set
            {
                message = value;
            }
        }
        public string Hint
        {
            get { return hint; }
            set
            {
                hint = value;
            }
        }
        /// <summary>
        /// CallerMemberName fills propertyName with the calling member's name when no argument is
        /// passed, and the null-conditional call skips raising the event when there are no
        /// handlers.
        /// </summary>
        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
