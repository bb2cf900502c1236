/*
 * Builds media through MediaFactoryBase without adding anything of its own. The three loading
 * hooks are overridden with empty bodies, so the base factory's loading flow runs alone. Nothing
 * is done before a load, after a failed load or after a successful one.
 */
namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    using Api.Planning.V4.MediaModelTypes;
    using VelnoLin.Business.MediaManagement.Contracts;
    using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
    using VelnoLin.Fundamentals.Logging.Contracts;
    using Other;
    using Runtime.Media;
    using IMediaFactory = Runtime.Media.IMediaFactory;
    using Runtime.QueryService;
    using Evvovik.Sidexis.Business.Common.Contracts.MediaManagement;

    #region Class: MediaFactoryWithoutLocks

    internal class MediaFactoryWithoutLocks : MediaFactoryBase, IMediaFactory
    {
        #region Constructors

        public MediaFactoryWithoutLocks(VolumeHeaderDataCache volumeHeaderDataCache, IMediaManager mediaManager, IQueryService queryService, IHideMediaWorkflow hideMediaWorkflow, ILoggerService loggerService)
            : base(volumeHeaderDataCache, mediaManager, queryService, hideMediaWorkflow, loggerService)
        {
        }

        #endregion

        #region Protected Overrides

        /// <summary>
        /// Each hook here is an empty override, so the base class's own sequence of loading steps
        /// is the only work done for a media model.
        /// </summary>
        protected override void OnBeforeLoading(IMediaBaseModel mbm)
        {
        }

        protected override void OnLoadFailed(IMediaBaseModel mbm)
        {
        }

        /// <summary>
        /// The UnlockableMedia handed in after a successful load is not stored or acted on here.
        /// </summary>
        protected override void OnLoaded(IMediaBaseModel mbm, UnlockableMedia unlockableMedia)
        {
        }

        #endregion
    }

    #endregion
}
