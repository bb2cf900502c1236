/*
 * Holds the base workspace arguments and six further services as read-only properties, so they
 * travel together as one constructor argument for the workspace code in this assembly.
 */
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Rendering;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.MediaFrame;

namespace Evvovik.Sidexis.Business.Common.MediaWorkspace
{
    public class SidexisMediaWorkspaceBaseDIArgs
    {
        /// <summary>
        /// Each argument is stored as given, with no null check, so a null passed here only shows
        /// up when code later reads the matching property.
        /// </summary>
        public SidexisMediaWorkspaceBaseDIArgs(MediaWorkspaceBaseDIArgs baseDiArgs, MFTypeConfiguration mfTypeConfiguration,
            ISidexisMediaFrameFactory frameFactory, MediaWorkspaceMediaCheck mediaCheck,
            ShowCurrentWorkspaceWorkflow showCurrentWorkspaceWorkflow,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IRenderService renderService)
        {
            RenderService = renderService;
            BaseDiArgs = baseDiArgs;
            MFTypeConfiguration = mfTypeConfiguration;
            MediaFrameFactory = frameFactory;
            MediaCheck = mediaCheck;
            ShowCurrentWorkspaceWorkflow = showCurrentWorkspaceWorkflow;
            MediaDescriptorNameResolver = mediaDescriptorNameResolver;
        }

        internal IRenderService RenderService { get; }

        /// <summary>
        /// The shared base arguments stay one nested object, reached through this property rather
        /// than re-exposed here member by member.
        /// </summary>
        internal MediaWorkspaceBaseDIArgs BaseDiArgs { get; }

        internal MFTypeConfiguration MFTypeConfiguration { get; }

        /// <summary>
        /// Like the other properties, this is get-only and internal: it is set only by the
        /// constructor and readable only within this assembly.
        /// </summary>
        internal ISidexisMediaFrameFactory MediaFrameFactory { get; }
        internal MediaWorkspaceMediaCheck MediaCheck { get; }
        internal ShowCurrentWorkspaceWorkflow ShowCurrentWorkspaceWorkflow { get; }
        internal IMediaDescriptorNameResolver MediaDescriptorNameResolver { get; }
    }
}
