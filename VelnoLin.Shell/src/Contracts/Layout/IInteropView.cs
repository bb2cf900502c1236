namespace VelnoLin.Shell.Contracts.Layout
{
    /// <summary>
    /// A view with elements that are only usable while it is hosted for interop.
    /// </summary>
    public interface IInteropView
    {
        void ViewInteropElements();

        void HideInteropElements();
    }
}
