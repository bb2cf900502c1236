using System;
using System.Collections.Generic;
using VelnoLin.Tools.TypeMapping;

namespace Evvovik.MediaDisplay.Model
{
    /// <summary>
    /// The mapped object for the viewset workspace
    /// </summary>
    public class ViewsetWorkspaceHelperDto
    {
        /// <summary>
        /// One mapper instance is shared by all instances and threads of this type.
        /// </summary>
        private static readonly GenericTypeMapper mappper = new GenericTypeMapper();

        /// <summary>
        /// Gets the mapping object from the code
        /// </summary>
        [Mapper]
        public static GenericTypeMapper MetaDataMapper
        {
            get { return mappper; }
        }

        private Guid viewsetGuid;

        /// <summary>
        /// GUID of the viewset
        /// </summary>
        public Guid ViewsetGuid
        {
            get { return this.viewsetGuid; }
            set { this.viewsetGuid = value; }
        }

        private List<Guid> frameGuids;

        /// <summary>
        /// GUIDs of the frames. EMpty if the viewset is unchanged.
        /// </summary>
        public List<Guid> FrameGuids
        {
            get { return this.frameGuids; }
            set { this.frameGuids = value; }
        }

        /// <summary>
        /// Initializes a new instance of the ViewsetWorkspaceHelperDto class.
        /// </summary>
        public ViewsetWorkspaceHelperDto()
        {
            // Guid.Empty marks that no viewset has been assigned yet.
            this.ViewsetGuid = Guid.Empty;
            // An empty list is the state for an unchanged viewset, so a fresh instance reads as
            // unchanged rather than null.
            this.FrameGuids = new List<Guid>();
        }

        #region Mapper

        /// <summary>
        /// Initialize the mapping
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            // Each schema version gets its own Define method; new versions are added here
            // alongside version one so older saved data still maps.
            DefineMapV1();
        }

        /// <summary>
        /// Create the mapping on version one
        /// </summary>
        private static void DefineMapV1()
        {
            // Version 1 is registered under this fixed type name string; renaming it would stop
            // data saved under the old name from mapping.
            MetaDataMapper
                .DefineMap<ViewsetWorkspaceHelperDto>(1, "Evvovik.Business.MediaDisplay.ViewsetWorkspaceHelperDto", true)
                .Prop<Guid, Guid>(instance => instance.ViewsetGuid, null, null, null)
                .List<Guid, Guid>(instance => instance.FrameGuids, null, null, null, true, null, null)
                ;
        }
        #endregion
    }
}
