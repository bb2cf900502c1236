using System;

namespace Evvovik.Api.Common.V2.Shell
{
    /// <summary>
    /// Defines an dialog option.
    /// </summary>
    public class DialogOption
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DialogOption"/> class.
        /// </summary>
        /// <param name="description">The option.</param>
        /// <param name="callback">The action that is executed when the user clicks on this option.</param>
        /// <returns>An instance of the <see cref="DialogOption"/> class.</returns>
        public DialogOption(string description, Action callback)
        {
            // A null callback is stored unchecked, so the option would fail only when the user
            // clicks it.
            Description = description;
            Callback = callback;
        }

        /// <summary>
        /// Gets the description of this option.
        /// </summary>
        /// <value>
        /// The description.
        /// </value>
        public string Description { get; private set; }

        /// <summary>
        /// Gets the callback that is executed when the user clicks on this option.
        /// </summary>
        /// <value>
        /// The callback.
        /// </value>
        public Action Callback { get; private set; }
    }
}
