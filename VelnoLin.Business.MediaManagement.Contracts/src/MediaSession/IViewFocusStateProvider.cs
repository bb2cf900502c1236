
namespace VelnoLin.Business.MediaManagement.Contracts.MediaSession
{
    /// <summary>
    /// A workspace that can hand over and take over the view focus state.
    /// </summary>
    public interface IViewFocusStateProvider
    {
        ViewFocusState GetViewFocus();

        bool CanSetViewFocus(ViewFocusState info);

        void SetViewFocus(ViewFocusState info);
    }
}
