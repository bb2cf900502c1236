/*
 * Enumerates what a WidgetOrderDelegate returns: insert before, insert after, or continue
 * querying.
 */
namespace Evvovik.Api.Common.V2.Widgets
{
    public enum WidgetOrderHint
    {
        InsertBefore,
        InsertAfter,
        ContinueQuery
    }
}
