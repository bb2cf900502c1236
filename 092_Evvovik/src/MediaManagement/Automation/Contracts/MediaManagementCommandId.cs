/*
 * Identifies three media-management commands: selecting media and navigating vertically or
 * horizontally.
 */
using VelnoLin.Presentation.Common.Contracts;

namespace Evvovik.MediaManagement.Automation.Contracts
{
    internal enum MediaManagementCommandId
    {
        SelectMedia,
        NavigateVertical,
        NavigateHorizontal
    }
}
