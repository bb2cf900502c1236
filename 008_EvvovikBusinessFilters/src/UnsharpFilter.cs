/*
 * Sharpens an 8- or 16-bit grayscale image in place, using four integer settings: two radii, an
 * amount and a threshold. The settings come from a parameters object at construction and are
 * included in the type mapping. Apply validates the size and the shared input/output buffer,
 * aligns the input geometry with the output, and copies the format. It then passes the settings to
 * the native routine. Two instances compare equal only when all four settings match.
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
    public sealed class UnsharpFilter : FilterBase<IFilterData2D>
    {
        static void DefineMapV1()
        {
            // The four private properties are registered under version 1, so they are carried
            // through the mapping along with the type.
            Mapper.DefineMap<UnsharpFilter>(1, "Evvovik.Business.Filters.UnsharpFilter", true)
                .Prop(unsharpFilter => unsharpFilter.Amount)
                .Prop(unsharpFilter => unsharpFilter.Radius1)
                .Prop(unsharpFilter => unsharpFilter.Radius2)
                .Prop(unsharpFilter => unsharpFilter.Threshold);
        }

        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public UnsharpFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Sharpen);
        }

        /// <summary>
        /// Chaining to the parameterless constructor sets the display name first, then the four
        /// settings are copied. A filter created with the parameterless constructor keeps all four
        /// settings at zero.
        /// </summary>
        public UnsharpFilter(UnsharpFilterParameters parameters) : this()
        {
            Radius1 = parameters.Radius1;
            Radius2 = parameters.Radius2;
            Amount = parameters.Amount;
            Threshold = parameters.Threshold;
        }

        int Radius1 { get; set; }

        int Radius2 { get; set; }

        int Amount { get; set; }

        int Threshold { get; set; }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            // The as cast yields null for any other filter type, which makes the comparison below
            // false.
            var rhs = other as UnsharpFilter;

            return rhs != null
                   && Radius1 == rhs.Radius1
                   && Radius2 == rhs.Radius2
                   && Amount == rhs.Amount
                   && Threshold == rhs.Threshold;
        }

        public override void Apply()
        {
            var input = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // Sharpening is done in place on OutputModel.Data, so a separate output buffer throws
            // here.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    // For 8-bit data the upper bound is the literal 255, the largest value a byte
                    // sample can hold, instead of the model's MaxGrayValue.
                    FilterWrapper.ManagedFilter.ApplyUnsharpToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, 255, Radius1, Radius2, Amount, Threshold);
                    break;

                case PixelColorFormat.Gray16:

                    // The 16-bit path takes its upper bound from the output model's MaxGrayValue.
                    // Formats other than these two match no case and are left unchanged.
                    FilterWrapper.ManagedFilter.ApplyUnsharpToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue, Radius1, Radius2, Amount, Threshold);
                    break;
            }
        }
    }
}
