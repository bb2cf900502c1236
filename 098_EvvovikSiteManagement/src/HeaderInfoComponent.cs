/*
 * Holds a header item's display text, format text and an id, which each constructor sets to a new
 * random Guid; the one-argument constructor derives the display text from the format text.
 */
using System;

namespace Evvovik.SiteManagement
{
    public class HeaderInfoComponent
    {
        private string w;
        private string y;
        private Guid z;
    
        public HeaderInfoComponent(string formatText)
        {
            Id = Guid.NewGuid();
            // Trim strips only leading and trailing brackets, so "[Date]" gives "Date" while
            // "a[b]c" keeps its inner ones; a null argument throws here.
            DisplayText = formatText.Trim('[', ']'); 
            FormatText = formatText;
        }
        
        public HeaderInfoComponent(string displayText, string formatText)
        {
            DisplayText = displayText;
            FormatText = formatText;

            Id = Guid.NewGuid();
        }

        public string DisplayText
        {
			get { return w; }
            set { w = value; }
        }

        public string FormatText
        {
			get { return y; }
            set {  y = value; }
        }

        /// <summary>
        /// The setter lets callers replace the generated id after construction.
        /// </summary>
        public Guid Id
        {
			get { return z; }
            set { z = value; }
        }
    }
}
