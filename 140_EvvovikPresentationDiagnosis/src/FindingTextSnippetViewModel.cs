/*
 * Holds a button's title and its IOwsUICommand, both freely settable properties.
 */
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.Presentation.Diagnosis
{
    public class FindingTextSnippetViewModel
    {
        public string ButtonTitle { get; set; }
        public IOwsUICommand ButtonCommand { get; set; }
    }
}
