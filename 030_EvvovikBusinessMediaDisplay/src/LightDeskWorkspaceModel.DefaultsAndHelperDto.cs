using VelnoLin.Business.MediaManagement.Contracts.Export;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Data.Dto.Viewsets;
using Size = System.Windows.Size;
using VelnoLin.Infrastructure.Core.Assertions;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Tools.Extensions.Progress;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using VelnoLin.Tools.Exceptions;
using VelnoLin.Tools.Types;
using VelnoLin.Tools.TypeMapping;
using System.Linq.Expressions;

namespace Evvovik.Business.MediaDisplay
{
    /// <summary>
    /// Partial implementation of <see cref="LightDeskWorkspaceModel"/>
    /// </summary>
    partial class LightDeskWorkspaceModel
    {
        /// <inheritdoc />
        protected override WorkspaceRestorationResult RestoreFrames(IEnumerable<FrameRestorationResult> restoreInfos)
        {
            // The base class restores the frames; this override only changes how the outcome is
            // reported.
            WorkspaceRestorationResult workspaceRestorationResult = base.RestoreFrames(restoreInfos);
            // When the base reports no issues, the result is rebuilt as an explicit success with
            // an empty issue list, so callers get the success flag set to true even if the base
            // left it unset. Results with issues pass through unchanged.
            if (!workspaceRestorationResult.Issues.Any())
            {
                return new WorkspaceRestorationResult(true, Enumerable.Empty<WorkspaceRestorationIssue>());
            }
            return workspaceRestorationResult;
        }

        /// <inheritdoc />
        public bool IsEnoughMemoryAvailableToPrintMedia()
        {
            // Printing is checked against the same memory rule as opening, applied to the media
            // roots of every frame currently on the desk. With no frames the sequence passed on is
            // empty.
            return IsEnoughMemoryAvailableToOpenMedia(MediaFrames.Select(mf => mf.MediaRoot));
        }

        #region ILightDeskWorkspaceModel Properties 

        /// <inheritdoc />
        protected static double DefaultAutoLayoutBufferXDirection { get; } = 0;

        /// <inheritdoc />
        protected static double DefaultAutoLayoutBufferYDirection { get; } = 0;

        /// <inheritdoc />
        protected static int DefaultFrameToVisibleSizeFactor { get; } = 3;

        /// <inheritdoc />
        protected static int DefaultPadding { get; } = 5;

        /// <inheritdoc />
        protected static double DefaultPositioningOffsetXDirection { get; } = 20;

        /// <inheritdoc />
        protected static double DefaultPositioningOffsetYDirection { get; } = 20;

        /// <inheritdoc />
        protected static int DefaultProcessLockAcquisitionTimeoutInMilliseconds { get; } = 120000;

        /// <inheritdoc />
        protected static double DefaultVisibleHeight { get; } = 600;

        /// <inheritdoc />
        protected static double DefaultVisibleWidth { get; } = 800;
        /// <inheritdoc />
        protected static Size DefaultVisibleSize { get; } = new Size(DefaultVisibleWidth, DefaultVisibleHeight);

        #endregion

        #region Constant/Readonly Fields 

        /// <summary>
        /// Key for storing the expanded viewset information 
        /// </summary>
        protected static string KeyAdditionalDataExpandedViewset { get; } = "__expandedViewset";

        /// <summary>
        /// Key for storing the orderPosition of the model
        /// </summary>
        protected static string KeyAdditionalDataOrderPosition { get; } = "__orderPosition";
        /// <summary>
        /// Key for storing if the viewset was used in restoration
        /// Used to decided if the viewsetAdditionalData should be stored
        /// </summary>
        protected static string KeyAdditionalDataIsSessionRestoredViewset { get; } = "__isSessionRestoredViewset";
        /// <summary>
        /// Key for AdditionalData in ViewBoxDto
        /// </summary>
        protected static string KeyAdditionalDataViewset
        { get; } = "__viewset";

        /// <summary>
        /// Maximum number of Viewsets supported
        /// </summary>
        protected static int MaximumNumberOfSupportedViewsets
        { get; } = 1;
        
        #endregion

        /// <summary>
        /// Raises <see cref="MediaWorkspaceBase"/> properties.
        /// </summary>
        private void RaiseMediaWorkspaceBaseProperties()
        {
            // MediaWorkspaceBase props
            RaisePropertyChanged(() => ExportableImageViewInfo);
        }

        /// <summary>
        /// Helper class, used to transfer guids for viewset workspace retrieval.
        /// </summary>
        protected class ViewsetWorkspaceHelperDto
        {
            /// <summary>
            /// Guid of viewset placeholder
            /// </summary>
            public Guid ViewsetGuid { get; set; }
            /// <summary>
            /// List of Guids of Frames inside the Placeholder.
            /// Empty guid for unassigned place holders. 
            /// </summary>
            public List<Guid> FrameGuids { get; set; }

            #region c'tors

            /// <summary>
            /// Both members start non-null, so a helper that is never filled still maps as an empty
            /// guid with an empty list.
            /// </summary>
            public ViewsetWorkspaceHelperDto()
            {
                // Guid.Empty here marks a helper that is not yet bound to a placeholder.
                ViewsetGuid = Guid.Empty;
                FrameGuids = new List<Guid>();
            }

            #endregion
            #region Serialization

            #region Metadata mapping

            /// <summary>
            /// Version 1 of the map records only the viewset guid and the frame guid list, in that
            /// order. The alias string is the stored type name, so changing it would stop earlier
            /// saved data from mapping to this type.
            /// </summary>
            internal static void DefineNestedClassMapV1()
            {
                MetaDataMapper.DefineMap<ViewsetWorkspaceHelperDto>(
                    typeVersion: 1,
                    typeVersionAlias: "Evvovik.Business.MediaDisplay.ViewsetWorkspaceHelperDto")

                .Prop(mf => mf.ViewsetGuid)
                .List(i => i.FrameGuids);
            }
            #endregion

            #endregion
        }
    }
}
