using System;

namespace Evvovik.Presentation.SiteManagement.Contracts
{
    /// <summary>
    /// One token of the site header layout (for example "[NAME]") with the label shown for it.
    /// </summary>
    public class HeaderInfoComponent
    {
        public HeaderInfoComponent(string formatText)
        {
            Id = Guid.NewGuid();
            // A token without a known label shows its own text without the brackets.
            DisplayText = formatText.Trim('[', ']');
            FormatText = formatText;
        }

        public HeaderInfoComponent(string displayText, string formatText)
        {
            DisplayText = displayText;
            FormatText = formatText;
            // Each instance gets a new Id, even when its texts match another's; the view finds the
            // component to delete by it.
            Id = Guid.NewGuid();
        }

        public string DisplayText { get; set; }

        public string FormatText { get; set; }

        public Guid Id { get; set; }
    }
}
