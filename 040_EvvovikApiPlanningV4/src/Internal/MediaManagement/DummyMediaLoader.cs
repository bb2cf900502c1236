using System;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Planning.V4.Internal.Framework;

namespace Evvovik.Api.Planning.V4.Internal.MediaManagement
{
    /// <summary>
    /// Wrapper loader which see functionality to Actately load and modifiy a media model
    /// Used by our own model, not accessible by outside.
    /// </summary>
    internal class DummyMediaLoader : IMediaBaseModelLoader
    {
        /// <summary>
        /// The factory builds the payload from the media info; the stream passed to Load is never
        /// read.
        /// </summary>
        private readonly Func<MediaModelTypes.MediaInfo, object> _modelFactory;

        /// <summary>
        /// The loader only answers for the given file type, and the media manager matches models to
        /// loaders by it.
        /// </summary>
        public DummyMediaLoader(string supportedFileType, Func<MediaModelTypes.MediaInfo, object> modelFactory)
        {
            _modelFactory = modelFactory;
            SupportedFileType = supportedFileType;
        }

        /// <inheritdoc />
        public string SupportedFileType { get; }

        /// <summary>
        /// Loads the content of the given model from the stream.
        /// </summary>
        /// <remarks>
        /// The inputStream is not closed after the method terminates. The caller is responsible for closing the stream.
        /// It is recommended to "using" the stream.
        /// </remarks>
        /// <exception cref="Exception">Thrown if an error occurred while loading the model.</exception>
        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports) => Load(inputStream, outputModel);

        public void Load(Stream inputStream, IMediaBaseModel outputModel)
        {
            // This cast throws InvalidCastException for any other model type, so the loader must
            // be registered only for wrapping models.
            var mediaModel = (WrappingMediaBaseModel)outputModel;

            var loadedObject = _modelFactory.Invoke(mediaModel.ToMediaInfo());

            // Null is treated as a load failure so that Payload is never left null after a Load
            // call that appears to succeed.
            if (loadedObject == null)
            {
                throw new Exception("Error loading model: the model factory returned null.");
            }

            // Payload is set only after the null check, so a failed load leaves any earlier
            // payload unchanged.
            mediaModel.Payload = loadedObject;
        }
    }
}
