namespace Evvovik.Presentation.MediaManagement.Contracts
{
    /// <summary>
    /// An object that is created first and made ready for use in a second step (after its
    /// view model or model has been assigned). Repeated calls of <see cref="GetReadyForUsage"/>
    /// leave an object that is already ready as it is.
    /// </summary>
    public interface ITwoPhaseInitializable
    {
        /// <summary>Whether <see cref="GetReadyForUsage"/> has run.</summary>
        bool IsReadyForUsage { get; }

        /// <summary>Makes the object ready for use; the context may be null.</summary>
        object GetReadyForUsage(object context);
    }
}
