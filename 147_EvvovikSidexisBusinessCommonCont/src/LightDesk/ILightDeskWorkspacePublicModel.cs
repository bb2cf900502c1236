namespace Evvovik.Sidexis.Business.Common.Contracts.LightDesk
{
    using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;

    /// <summary>
    /// Providing public parts of <see cref="ILightDeskWorkspacePrototype"/>.
    /// </summary>
    public interface ILightDeskWorkspacePublicModel : IMediaWorkspacePrototype
    {
        /// <summary>
        /// Set this before the prototype is used.
        /// </summary>
        void SetPrototypeExternalDependency(IMediaWorkspacePrototypeExternalDependency externalDependency);
        /// <summary>
        /// This must be by the author of the workspace type on the workspace instance constructor.
        /// 
        /// This should only be done during the concrete instances construction, because the
        /// type name cannot change during run.
        /// </summary>
        void SetTypeNames(string logicalTypeName, string logicalWorkspaceCategory);
    }
}
