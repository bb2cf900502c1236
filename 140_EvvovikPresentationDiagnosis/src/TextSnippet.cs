/*
 * Holds one text snippet's automation id, index, title and description as plain settable
 * properties, with no validation on any of them.
 */
namespace Evvovik.Presentation.Diagnosis
{
    internal sealed class TextSnippet
    {
        private string automationId;
        private int index;
        private string title;
        private string description;

        public string AutomationId
        {
            get => automationId;
            set => automationId = value;
        }

        public int Index
        {
            get => index;
            set => index = value;
        }

        public string Title
        {
            get => title;
            set => title = value;
        }

        public string Description
        {
            get => description;
            set => description = value;
        }

        /// <summary>
        /// The strings start empty rather than null, and Index keeps its default of zero.
        /// </summary>
        public TextSnippet()
        {
            automationId = string.Empty;
            title = string.Empty;
            description = string.Empty;
        }
    }
}
