/*
 * Applies a median operation in place to an 8- or 16-bit grayscale image whose input and output
 * models share one buffer. Apply validates the size and the shared buffer, copies the output
 * geometry onto the input model, and sets the output format from the input. It then calls the
 * Gray8 or Gray16 routine with the buffer and its geometry only, without a maximum gray value.
 * Equality depends only on the type.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Filters.Resources.Properties;
using Evvovik.Business.Filters;

namespace Evvovik.Business.Filters
{
    public sealed class MedianFilter : FilterBase<IFilterData2D>
    {
        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public MedianFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_NoiseReduction);
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            return other is MedianFilter;
        }

        public override void Apply()
        {
            var input = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // The native call overwrites OutputModel.Data, so separate input and output buffers
            // make Apply throw.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;

            // A format outside Gray8 and Gray16 falls through both cases, leaving the data
            // unchanged.
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    FilterWrapper.ManagedFilter.ApplyMedianToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);

                    break;

                case PixelColorFormat.Gray16:

                    FilterWrapper.ManagedFilter.ApplyMedianToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
                    break;
            }
        }

        static void DefineMapV1()
        {
            // Registered as version 1 under a literal type name, so renaming the class keeps the
            // same key.
            Mapper.DefineMap<MedianFilter>(1, "Evvovik.Business.Filters.MedianFilter", true);
        }
    }
}
