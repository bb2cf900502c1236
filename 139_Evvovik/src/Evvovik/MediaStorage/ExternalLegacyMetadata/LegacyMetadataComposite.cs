/*
 * Builds a tree of metadata nodes: each composite has a name, properties, components in Cn and
 * child composites in Cs, so nesting goes as deep as callers build it.
 */
using System.Collections.Generic;
using VelnoLin.Business.Model.Contracts.ExternalMetadata;

namespace Evvovik.MediaStorage.ExternalLegacyMetadata
{
    /// <summary>
    /// Carries the same ContainsSerializableStreams marker as LegacyMetadataComponent, whose blobs
    /// hold SerializableStream values reachable here through Cn.
    /// </summary>
    [ContainsSerializableStreams]
    public class LegacyMetadataComposite
    {
        private List<LegacyMetadataProperty> _props;
        private List<LegacyMetadataComponent> _cn;
        private List<LegacyMetadataComposite> _cs;
        private string _name;

        /// <summary>
        /// Constructor
        /// </summary>
        public LegacyMetadataComposite()
        {
            // All three lists start empty while Name stays null; components added to Cn get no
            // lists of their own, since LegacyMetadataComponent has no constructor.
            Props = new List<LegacyMetadataProperty>();
            Cn = new List<LegacyMetadataComponent>();
            Cs = new List<LegacyMetadataComposite>();
        }

        /// <summary>
        /// The Composite's name
        /// </summary>
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        /// <summary>
        /// Association list of Properties
        /// </summary>
        public List<LegacyMetadataProperty> Props
        {
            get { return _props; }
            set { _props = value; }
        }

        /// <summary>
        /// Association list of components
        /// </summary>
        public List<LegacyMetadataComponent> Cn
        {
            get { return _cn; }
            set { _cn = value; }
        }

        /// <summary>
        /// List of child composites
        /// </summary>
        public List<LegacyMetadataComposite> Cs
        {
            get { return _cs; }
            set { _cs = value; }
        }
    }
}
