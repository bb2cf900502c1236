using System;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Extensions;

namespace Evvovik.Sidexis.Business.Common.Contracts.MediaFrame
{
    /// <summary>
    /// Should be used only as last resort mechanism. Will be replaced by more target orientated mechanism.
    /// Helper class encapsulating hacks for the MediaManager project.
    /// </summary>
    public class MediaFrameHacks
    {
        #region Members
        /// <summary>
        /// Guards the one-time assignment of the shared session manager, since several instances
        /// may be constructed from different threads.
        /// </summary>
        private static readonly object _staticLock = new object();
        /// <summary>
        /// Static so the static update method can reach the session without an instance; it holds
        /// whichever manager was registered first.
        /// </summary>
        private static IMediaSessionManager _sessionManager; //static to access in "static" method

        #endregion

        #region Constructors
        public MediaFrameHacks(IMediaSessionManager sessionManager)
        {
            lock (_staticLock)
            {
                // Only the first non-null manager is kept; later constructions never replace it,
                // and passing null leaves it unset.
                if (_sessionManager == null && sessionManager != null)
                {
                    _sessionManager = sessionManager;
                }
            }
        }
        #endregion
        #region Methods
        /// <summary>
        /// Updates the copy of the frame model converting referenced IFilteredImageSourceFilter (IDDAwareRasterImageSource)
        /// to computed values.
        /// </summary>
        /// <param name="original"></param>
        /// <param name="copy"></param>
        public static void UpdateDataFilterParameterAndFrameReferencesHack(IMediaFrameModel original, IMediaFrameModel copy)
        {
            // WORKAROUND: extracts linked model and updates values of the MFM with linked references (clients can not access other models).
            IMediaFrameModel linkedFrameModel = null;
            // Only raster frames whose data filter is aware of linked frames take part; for all
            // others the linked model stays null and the active-state handling below does nothing.
            if (original is IMediaFrameRasterImageModel imageModel && imageModel.DataFilter is IDDAwareRasterImageSource ddAwareImageSource)
            {
                // Assumes the copy has the same shape as the original; if its data filter is not
                // of this type, the cast throws.
                var ddAwareCopy = (IDDAwareRasterImageSource)((IMediaFrameRasterImageModel)copy).DataFilter;
                // Carries each linked frame reference over to the copy before the copy's list is
                // read.
                ddAwareImageSource.LinkedFrames.ForEach(guid => ddAwareCopy.SetFrameReference(guid));

                var linkedFrames = ddAwareCopy.LinkedFrames;
                if (linkedFrames.Any())
                {
                    // With no registered session manager or no current session, no linked model is
                    // found and the parameter update runs without suspending any filters.
                    var openMediaWorkspaces = _sessionManager?.CurrentMediaSession?.OpenMediaWorkspaces;
                    if (openMediaWorkspaces != null)
                    {
                        // Flattens the frames of every open workspace so a link can point into any
                        // of them.
                        var frames = openMediaWorkspaces.SelectMany(workspace => workspace.MediaFrames).ToList();

                        var linkedFrame = false;
                        var loop = 0;
                        // Stops at the first linked guid that resolves to an open frame; for links
                        // [A, B] where only B is open, the loop checks A, then B, and returns B's
                        // model.
                        while (linkedFrame == false && loop < linkedFrames.Count)
                        {
                            linkedFrameModel = frames.FirstOrDefault(frame => frame.Guid == linkedFrames[loop]);
                            linkedFrame = linkedFrameModel != null;

                            loop++;
                        }
                    }
                }
            }

            // set the data filter parameters of the copy of the filter to the currently applied ones
            if (!(original is IMediaFrameRasterImageModel orgImageFrame && orgImageFrame.DataFilter is IFilteredRasterImageSource orgFilteredRasterImageSource))
                return;

            //do not update values while the referenced frame is active -> otherwise we will have problems with to many events arriving at the frame control
            //while showing a DICOM image (e.g. reconstruct from dicom image(first call to frame var -> exception)
            var isActiveStateStore = StoreIsActiveState(linkedFrameModel?.Filters);
            // The original filters are disabled only while the parameters are copied; finally
            // makes sure they are restored even if the update throws.
            try
            {
                DisableIsActiveState(linkedFrameModel?.Filters);
                var copyOfFilterChain = (IFilteredRasterImageSource)((IMediaFrameRasterImageModel)copy).DataFilter;
                // Copies the parameters currently applied in the original into the copy's filter
                // chain.
                copyOfFilterChain.UpdateDataFilterParameters(orgFilteredRasterImageSource.DataFilterParameters);
            }
            finally
            {
                RestoreIsActiveState(linkedFrameModel?.Filters, isActiveStateStore);
            }

        }

        /// <summary>
        /// Stores the current is active state of all filters.
        /// </summary>
        /// <param name="filterChainElements"></param>
        /// <returns>The stored data</returns>
        private static System.Collections.Generic.Dictionary<IFilterChainElement, bool> StoreIsActiveState(
            System.Collections.Generic.IEnumerable<IFilterChainElement> filterChainElements)
        {
            // Null means there is nothing to save; the matching restore also returns early on
            // null, so the pair stays consistent.
            if (filterChainElements == null)
                return null;
            var storedIsActiveState = new System.Collections.Generic.Dictionary<IFilterChainElement, bool>();
            foreach (var filterChainElement in filterChainElements)
            {
                // Keyed by filter instance, so restore must receive the same elements that were
                // stored.
                storedIsActiveState[filterChainElement] = filterChainElement.IsActive;
            }
            return storedIsActiveState;
        }

        /// <summary>
        /// Disables the ISActive state of all filters.
        /// </summary>
        /// <param name="filterChainElements"></param>
        private static void DisableIsActiveState(System.Collections.Generic.IEnumerable<IFilterChainElement> filterChainElements)
        {
            if (filterChainElements == null)
                return;
            foreach (var filterChainElement in filterChainElements)
            {
                filterChainElement.IsActive = false;
            }
        }

        /// <summary>
        /// Restores the IsActive state of all filters.
        /// </summary>
        /// <param name="filterChainElements">The filter chain elements.</param>
        /// <param name="isActiveStateStore">The is active state store.</param>
        private static void RestoreIsActiveState(System.Collections.Generic.IEnumerable<IFilterChainElement> filterChainElements,
            System.Collections.Generic.IDictionary<IFilterChainElement, bool> isActiveStateStore)
        {
            if (filterChainElements == null) return;

            foreach (var filterChainElement in filterChainElements)
            {
                // Throws if a filter was added to the chain after the state was stored, because it
                // has no entry in the dictionary.
                filterChainElement.IsActive = isActiveStateStore[filterChainElement];
            }
        }
        #endregion
    }
}
