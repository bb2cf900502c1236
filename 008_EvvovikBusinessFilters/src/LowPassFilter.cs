/*
 * Applies a blur in place to an 8- or 16-bit grayscale image held in a buffer shared by the input
 * and output models. Apply checks the size and the shared buffer, copies the output's width,
 * height and stride onto the input model, and gives the output the input's format. It then calls
 * the matching native routine. Only the 16-bit path receives a maximum gray value.
 */
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Filters.Resources.Properties;
using System;

namespace Evvovik.Business.Filters
{
    public sealed class LowPassFilter : FilterBase<IFilterData2D>
    {
        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public LowPassFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Blur);
        }

        public override void Apply()
        {
            var input = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // Processing is in place on OutputModel.Data, so input and output must be the same
            // buffer or Apply throws.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;

            // Formats other than Gray8 and Gray16 match no case and leave the buffer unchanged.
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    FilterWrapper.ManagedFilter.ApplyLowPassToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);

                    break;

                case PixelColorFormat.Gray16:

                    // This call uses the input model's MaxGrayValue, not the output's, to bound
                    // the 16-bit result.
                    FilterWrapper.ManagedFilter.ApplyLowPassToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
            }
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            // The filter has no settings, so equality depends only on the type.
            return other is LowPassFilter;
        }

        static void DefineMapV1()
        {
            Mapper.DefineMap<LowPassFilter>(1, "Evvovik.Business.Filters.LowPassFilter", true);
        }
    }
}
