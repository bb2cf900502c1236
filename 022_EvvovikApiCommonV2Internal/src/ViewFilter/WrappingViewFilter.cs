/*
 * Adapts an API IViewFilter to the platform 2D filter pipeline. Apply copies the input image into
 * managed buffers, lets the wrapped filter process them, and copies the result into the output
 * image. The mapper map serializes a filter as its key plus the wrapped filter's parameter string.
 * On load it finds the registered factory for that key through ViewFilterRegistrar, then restores
 * the parameters. A custom UI is offered only when the wrapped filter also implements
 * IViewFilterWithWidget.
 */
using System;
using System.Runtime.InteropServices;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Shell;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Api.Common.V2.Shell;
using Evvovik.Api.Common.V2.ViewFilter;


namespace Evvovik.Api.Common.V2.Internal.ViewFilter
{
    class WrappingViewFilter : FilterBase<IFilterData2D>
    {
        private readonly IViewFilter _viewFilter;
        private readonly IControlFactory _controlFactory;
        private readonly ILogger _logger;

        public string FilterKey { get; }

        /// <summary>
        /// Both buffers are kept between Apply calls and reused while the image byte length stays
        /// the same.
        /// </summary>
        private byte[] _lastInputBuffer;
        private byte[] _lastOutputBuffer;

        private static void DefineMapV1()
        {
            // Version 1 and this type name string identify the map used to write and read
            // serialized filters.
            var mapDef = Mapper.DefineMap<WrappingViewFilter>(1, "Evvovik.Api.Common.V2.Internal.ViewFilter.WrappingViewFilter", true);

            mapDef.Ctor(meta =>
            {
                // The stored key is read first because it selects the factory that builds the
                // wrapped filter.
                var filterKey = meta.GetValue(i => i.FilterKey);
				var wrappingViewFilter = ViewFilterRegistrar.GetViewFilterFactoryForDeserialization(filterKey);
                // A key-only handle is passed so the rebuilt filter gets FilterKey from the stored
                // value.
                return wrappingViewFilter.CreateFilterInternal(new WrappingViewFilterHandle(filterKey));
            });

            mapDef.Prop((WrappingViewFilter i) => i.FilterKey);

            mapDef.Action(
                (i, meta) =>
                {
                    // The wrapped filter's parameters are written as a string under the name
                    // FilterParameters; the read action below passes that string to Restore on the
                    // newly built filter.
                    meta.SetValue(nameof(FilterParameters), "Evvovik.Api.Common.V2.Internal.ViewFilter.WrappingViewFilter", 1, i._viewFilter.GetFilterParameters());
                },
                (meta, i) =>
                {
                    var filterParams = meta.GetValue<string>(nameof(FilterParameters));
                    i._viewFilter.Restore(filterParams);
                });
        }

        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        /// <summary>
        /// FilterKey is taken from the handle name; the display name for FilterParameters is read
        /// once from GetDisplayInfo here and captured by the lambda.
        /// </summary>
        public WrappingViewFilter(ILoggerService loggerService, IControlFactory controlFactory, IFilterHandle filterHandle, IViewFilter viewFilter)
        {
            FilterKey = filterHandle.Name;
            _viewFilter = viewFilter;
            _controlFactory = controlFactory;
	        _logger = loggerService.GetLogger(GetType());
            var filterParams = _viewFilter.GetDisplayInfo();
            FilterParameters = new MetaType(() => filterParams.DisplayName);
        }

        /// <summary>
        /// Returns null when the wrapped filter offers no widget or when CreateUi throws; a thrown
        /// exception is logged.
        /// </summary>
        public override object TryCreateCustomFilterUi()
        {
            try
            {
                var uiFilter = _viewFilter as IViewFilterWithWidget;
                return uiFilter != null ? uiFilter.CreateUi(_controlFactory) : null;
            }
			catch (Exception e)
			{
				_logger.Error("Error while creating CustomFilter UI", e);
            return null;
		}
	}

        /// <summary>
        /// Carries only the key, for filters rebuilt during deserialization.
        /// </summary>
        private class WrappingViewFilterHandle : IFilterHandle
        {
            public WrappingViewFilterHandle(string key)
            {
                Name = key;
            }

            public string Name { get; }
        }

        public override void Apply()
        {
            try
            {
                // Only same-size, same-format, same-stride processing is supported; otherwise the
                // output is left untouched.
                if (InputModel.Width != OutputModel.Width ||
                    InputModel.Height != OutputModel.Height ||
                    InputModel.Stride != OutputModel.Stride ||
                    InputModel.Format != OutputModel.Format)
                {
                    _logger.Warn("Input and output models differ. This is not supported by the WrappingViewFilter.");
                    return;
                }

                InputModel.Width = OutputModel.Width;
                InputModel.Height = OutputModel.Height;
                InputModel.Stride = OutputModel.Stride;

                OutputModel.Format = InputModel.Format;

                // prepare data buffers
                var bufferLength = (int)(InputModel.Height * InputModel.Stride);
                // The length is Height times Stride bytes; e.g. 512 rows at stride 1024 give
                // 524288. Both buffers are reallocated together, so they always have the same
                // length.
                if (_lastInputBuffer == null || bufferLength != _lastInputBuffer.Length)
                {
                    _lastInputBuffer = new byte[bufferLength];
                    _lastOutputBuffer = new byte[bufferLength];
                }

                // copy input to buffer
                Marshal.Copy(InputModel.Data, _lastInputBuffer, 0, bufferLength);

                // copy input to output buffer
                Marshal.Copy(InputModel.Data, _lastOutputBuffer, 0, bufferLength);

                // Because the output buffer already holds the input, any bytes the wrapped filter
                // leaves untouched keep their original pixel values.
                _viewFilter.Process(InputModel.ToApiType(), _lastInputBuffer, _lastOutputBuffer);

                // OutputModel.Data is written only after Process returns; if Process or a copy
                // throws, the error is logged and this call writes nothing to the output image.
                Marshal.Copy(_lastOutputBuffer, 0, OutputModel.Data, bufferLength);
            }
            catch (Exception e)
            {
                _logger.Error("Error while applying WrappingViewFilter", e);
            }
        }

        /// <summary>
        /// Only the wrapped filter's runtime type is compared, so two wrappers with different
        /// parameters count as equal.
        /// </summary>
        public override bool IsEqualTo(IOwsViewFilter other)
        {
            var casted = other as WrappingViewFilter;

            return casted != null && casted._viewFilter.GetType() == _viewFilter.GetType();
        }

        /// <summary>
        /// Raises the base class parameter-changed notification; FilterUpdater.InvalidateFilter
        /// calls this.
        /// </summary>
        internal void Invalidate()
        {
            OnParametersChanged();
        }
    }
}
