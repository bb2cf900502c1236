/*
 * Lets an item carry a settable selection flag.
 */
namespace Evvovik.Presentation.Export.Util
{
    public interface ISelectable
    {
        bool IsSelected { get; set; }
    }
}
