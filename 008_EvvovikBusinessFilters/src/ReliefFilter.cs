/*
 * Applies a relief operation in place to an 8- or 16-bit grayscale image held in a buffer shared
 * by the input and output models. Apply checks the size and the shared buffer, copies the output's
 * geometry onto the input model, and sets the output format from the input. It then calls the
 * matching native routine. Both paths pass the input model's maximum gray value.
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
    public sealed class ReliefFilter : FilterBase<IFilterData2D>
    {
        static void DefineMapV1()
        {
            Mapper.DefineMap<ReliefFilter>(1, "Evvovik.Business.Filters.ReliefFilter", true);
        }

        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public ReliefFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Relief);
        }


        public override bool IsEqualTo(IOwsViewFilter other)
        {
            return other is ReliefFilter;
        }

        public override void Apply()
        {
            var input = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // The native routine writes into OutputModel.Data, so both models must reference the
            // same buffer or Apply throws.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;

            // Formats other than Gray8 and Gray16 match neither case and leave the pixels
            // unchanged.
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    // Both bit depths take the input model's MaxGrayValue as their upper bound.
                    FilterWrapper.ManagedFilter.ApplyReliefToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);

                    break;

                case PixelColorFormat.Gray16:

                    FilterWrapper.ManagedFilter.ApplyReliefToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
            }
        }
    }
}
