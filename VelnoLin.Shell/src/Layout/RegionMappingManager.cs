using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Shell.Contracts.UserInput;
using VelnoLin.Shell.UserInput;

namespace VelnoLin.Shell.Layout
{
    /// <summary>
    /// Counts the modal views the user input controller shows and closes, so the shell knows
    /// whether modal content is up.
    /// </summary>
    public class RegionMappingManager : IRegionMappingManager
    {
        private readonly object _lock = new object();
        private int _modalViewCount;

        public RegionMappingManager(IUserInputController userInputController)
        {
            if (userInputController is UserInputController controller)
            {
                controller.ModalViewShown += (view, shell, keepShell) => { lock (_lock) _modalViewCount++; };
                controller.ModalViewClosed += view => { lock (_lock) if (_modalViewCount > 0) _modalViewCount--; };
            }
        }

        public bool HasModalContent
        {
            get
            {
                lock (_lock)
                    return _modalViewCount > 0;
            }
        }
    }
}
