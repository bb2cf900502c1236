/*
 * Holds the automation id, caption and command for one button; anyone can read them, but only code
 * in the same assembly can create the object or set them.
 */
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Presentation.Common.Contracts;
using System.Windows;


// ReSharper disable InconsistentNaming
namespace Evvovik.Presentation.Diagnosis
{
    public sealed class TextSnippetViewModel
    {
        private string _buttonAutomationId;
        private string _buttonTitle;
        private IOwsUICommand _buttonCommand;

        internal TextSnippetViewModel()
        {
            _buttonAutomationId = string.Empty;
            _buttonTitle = string.Empty;

            // A do-nothing command keeps ButtonCommand non-null until an internal setter replaces
            // it.
            _buttonCommand = new OwsUICommand(() => { });
        }

        public string ButtonAutomationId
        {
            get => _buttonAutomationId;
            internal set => _buttonAutomationId = value;
        }

        public string ButtonTitle
        {
            get => _buttonTitle;
            internal set => _buttonTitle = value;
        }

        public IOwsUICommand ButtonCommand
        {
            get => _buttonCommand;
            internal set => _buttonCommand = value;
        }
    }
}
