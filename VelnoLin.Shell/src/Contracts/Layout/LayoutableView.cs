using System;
using VelnoLin.Shell.Contracts.Help;
using VelnoLin.Tools.Context;

namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// A view handed to the layout manager, together with the category (region) it is shown in,
    /// the description the help looks it up by and the context help registered for it.
    /// </summary>
    public class LayoutableView
    {
        private readonly IHelpManager _helpManager;

        public LayoutableView(object view, ContextCategory category = null, IHelpManager helpManager = null, string description = null)
        {
            if (view == null)
            {
                throw new ArgumentNullException(nameof(view));
            }

            View = view;
            ContextCategory = category ?? ContextCategory.None;
            _helpManager = helpManager;
            Description = description;
            Id = Guid.NewGuid().ToString("D");
        }

        /// <summary>
        /// Unique per instance, so two layoutable views of the same view type are told apart.
        /// </summary>
        public string Id { get; }

        public object View { get; }

        /// <summary>
        /// The region(s) the view is placed in; None when none was given.
        /// </summary>
        public ContextCategory ContextCategory { get; }

        public string Description { get; }

        public string HelpFileName { get; private set; }

        public string HelpTitle { get; private set; }

        public string HelpKeyword { get; private set; }

        public string OnlineHelpUrl { get; private set; }

        /// <summary>
        /// Keeps the help of this view and, when a help manager was given, registers it there under
        /// the view's description, which is what ShowContextHelpItem is called with.
        /// </summary>
        public void RegisterContextHelp(string helpFileName, string helpTitle, string helpKeyword = "", string onlineHelpUrl = null)
        {
            HelpFileName = helpFileName;
            HelpTitle = helpTitle;
            HelpKeyword = helpKeyword;
            OnlineHelpUrl = onlineHelpUrl;

            _helpManager?.RegisterContextHelpItem(Description, new HelpItem(helpFileName, helpTitle, helpKeyword, onlineHelpUrl));
        }

        public override string ToString()
        {
            return $"{ContextCategory}: {Description ?? View.GetType().Name}";
        }
    }
}
