/*
 * Applies a contrast operation in place to an 8- or 16-bit grayscale image. Apply checks the size,
 * then requires the input and output models to share one pixel buffer. It copies the output
 * geometry onto the input model, gives the output the input's pixel format, and passes the buffer
 * to the matching gray routine with the output's maximum gray value. A static mapper hook
 * registers the type, and equality depends only on the type.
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
    public sealed class CLAHEFilter : FilterBase<IFilterData2D>
    {
        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public CLAHEFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_OptimizationContrast);
        }


        public override void Apply()
        {
            var input = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // The native routine writes into OutputModel.Data, so the input and output must
            // reference the same buffer. Separate buffers make Apply throw before any model is
            // changed.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            // After these three assignments, both models describe the width, height and stride
            // that the native call receives.
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;
            // A format other than Gray8 or Gray16 matches no case, so Apply returns with the
            // pixels unchanged.
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    FilterWrapper.ManagedFilter.ApplyCLAHEToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
                case PixelColorFormat.Gray16:

                    FilterWrapper.ManagedFilter.ApplyCLAHEToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
            }
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            // The filter has no settings, so any two CLAHEFilter instances compare equal.
            return other is CLAHEFilter;
        }

        static void DefineMapV1()
        {
            Mapper.DefineMap<CLAHEFilter>(1, "Evvovik.Business.Filters.CLAHEFilter", true);
        }
    }
}
