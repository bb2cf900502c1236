/*
 * Fills a media model without reading the input stream. The model is cast to
 * WrappingMediaBaseModel and converted to a MediaInfo, and that MediaInfo goes to the factory
 * supplied at construction. The factory's result becomes the model's payload.
 */
using System;
using System.IO;
using VelnoLin.Business.MediaManagement.Contracts.LoadSave;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Api.Planning.V5.Internal.Framework;
using Evvovik.Api.Planning.V5.MediaModelTypes;

namespace Evvovik.Api.Planning.V5.Internal.MediaManagement
{
    /// <summary>
    /// Media loader wrapper for dummy media loading operations.
    /// </summary>
    internal class DummyMediaLoader : IMediaBaseModelLoader
    {
        private readonly Func<MediaInfo, object> _modelFactory;
        private readonly string _supportedFileType;

        public DummyMediaLoader(string supportedFileType,
                                Func<MediaInfo, object> modelFactory)
        {
            _modelFactory = modelFactory;
            _supportedFileType = supportedFileType;
        }

        public string SupportedFileType
        {
            get { return _supportedFileType; }
        }

        public void Load(Stream inputStream, IMediaBaseModel outputModel, bool preferRawForImports = true)
        {
            // The cast throws InvalidCastException for any other model type; inputStream and
            // preferRawForImports are not used at all.
            var extendedModel = (WrappingMediaBaseModel)outputModel;
            object payload = _modelFactory(extendedModel.ToMediaInfo());
            if (payload == null)
                throw new Exception("Error loading model: the model factory returned null.");

            extendedModel.Payload = payload;
        }
    }
}
