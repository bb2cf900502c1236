using System;

namespace Evvovik.ToolsArea.Client
{
    /// <summary>
    /// Pairs a tool view model with the key of the section it belongs to. Both properties are
    /// mutable and carry no validation, so either may be default or null.
    /// </summary>
    internal class SectionKeyViewModelPair
    {
        private Guid sectionKey;

        /// <summary>
        ///     Gets or sets the <see cref="Guid" /> that represents the section of this instance.
        /// </summary>
        public Guid SectionKey
        {
            get { return sectionKey; }
            set { sectionKey = value; }
        }

        private ToolViewModel viewModel;

        /// <summary>
        ///     Gets or sets the <see cref="ToolViewModel" /> of this instance.
        /// </summary>
        public ToolViewModel ViewModel
        {
            get { return viewModel; }
            set { viewModel = value; }
        }
    }
}
