/*
 * Pairs a caption string with a UI command object, both fixed at construction and exposed
 * read-only so a view can bind a button's text and action.
 */
namespace Evvovik.Exposure.Client.ViewModels
{
    using Evvovik.Exposure.Resources;
    using VelnoLin.Presentation.Common.Contracts;

    public sealed class ButtonViewModel
    {
        /// <summary>
        /// Readonly fields make each instance immutable, so changing the caption or command means
        /// building a new ButtonViewModel.
        /// </summary>
        private readonly string _Text;
        private readonly IOwsUICommand _Command;

        public ButtonViewModel(string text, IOwsUICommand command)
        {
            _Text = text;
            _Command = command;
        }

        public string Text
        {
            get { return _Text; }
        }

        public IOwsUICommand Command
        {
            get { return _Command; }
        }
    }
}
