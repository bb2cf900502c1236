/*
 * Declares a callback contract with one parameterless, void notification method.
 */
namespace Evvovik.XGLegacyWindow
{
    public interface ILegacyWindowEventSubscriber
    {
        /// <summary>
        /// Implementers receive no data here, so any response must come from their own state.
        /// </summary>
        void OnExecuteTakeFrame();
    }
}
