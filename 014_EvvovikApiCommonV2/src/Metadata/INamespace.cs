using System;

namespace Evvovik.Api.Common.V2.Metadata
{
    /// <summary>
    /// Represents a metadata namespace.
    /// </summary>
    public interface INamespace
    {
        /// <summary>
        /// Creates a gateway to load/store metadata objects with a specific target/dynamic-object pair.
        /// </summary>
        /// <typeparam name="TAnchor">The type of the target object.</typeparam>
        /// <param name="getId">The method to retrieve the guid of TAnchor instances.</param>
        /// <param name="containsBinaryData">
        /// Defines if metadata objects may contain binary data.
        /// Specify it as false to allow the client to cache the requested metadata to speed-up server communication.
        /// </param>
        /// <typeparam name="TMetadata">The type of the dynamic object.</typeparam>
        /// <returns>An <see cref="IMetadataGateway{TAnchor,TMetadata}"/>.</returns>
        IMetadataGateway<TAnchor, TMetadata> CreateGateway<TAnchor, TMetadata>(Func<TAnchor, Guid> getId, bool containsBinaryData = false) where TAnchor : class where TMetadata : class, new();
    }
}
