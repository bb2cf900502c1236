/*
 * A read-only settings contract. Every member is a getter, so implementers supply paths, version
 * strings, marker switches, wait times and attempt counts, and consumers can read them but not
 * change them through this interface.
 */
namespace Evvovik.SidexisXGStub.RenbeDex.Contracts
{
    public interface ISidexisXGLegacySettings
    {
        string XGLegacyPath { get; }

        string DirectDentalVersion { get; }
        string ApplicationVersion { get; }
        string PrettyVersion { get; }
        string XgFormatedVersion { get; }
        string ApplicationName { get; }
        bool ChangeHWStringForPreDataCompleteEvent { get; }
        bool ApplyLRMarkersAfterAcquisition { get; }
        bool ApplyLRMarkersBeforeExport { get; }
        bool ApplyLRMarkersToIntraoralAndVideoImages { get; }
        bool ApplyLRMarkersToOtherImages { get; }

        int WaitSecondsForNeededCommunication { get; }
        int WaitSecondsForNeededCommunicationRetry { get; }
        int WaitSecondsForOptionalCommunication { get; }
        int LegacyWindowDelay { get; }
        int WaitMilliSecondsForPluginProcessEnd { get; }
        /// <summary>
        /// Declared uint, so the attempt count can be zero but never negative, unlike the int waits
        /// above.
        /// </summary>
        uint NumberOfIsAliveAttempts { get; }
    }
}
