namespace VelnoLin.Fundamentals.UI.Controls
{
    /// <summary>
    /// An accordion item that has a stable id, so the accordion can remember and restore whether
    /// the item is open.
    /// </summary>
    public interface IAccordionItemId
    {
        string GetItemId();
    }
}
