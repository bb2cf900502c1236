/*
 * Inverts the gray values of an 8- or 16-bit image in place. Apply checks its preconditions in
 * order: data present, positive width, positive height, a supported format, and a shared
 * input/output buffer. Each check throws a specific argument or operation exception, and none of
 * them changes a model. Only after all checks pass does Apply align the input geometry with the
 * output, copy the format, and call the native routine with the output's maximum gray value.
 * Equality depends only on the type.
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
    public sealed class InversionFilter : FilterBase<IFilterData2D>
    {
        public InversionFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Inversion);
        }


        public override void Apply()
        {
            // The null-conditional catches both a null InputModel and a null Data array with one
            // ArgumentNullException.
            if (InputModel?.Data == null)  throw new ArgumentNullException(nameof(InputModel), $"No input data available, i.e. {nameof(InputModel)} or {nameof(InputModel.Data)} is null.");
            if (InputModel.Width <= 0) throw new ArgumentOutOfRangeException(nameof(InputModel.Width), "The width of the input model must be set.");
            if (InputModel.Height <= 0) throw new ArgumentOutOfRangeException(nameof(InputModel.Height), "The height of the input model must be set.");
            // Because this check rejects every other format, the switch below always matches one
            // of its two cases.
            if (PixelColorFormat.Gray8 != InputModel.Format && PixelColorFormat.Gray16 != InputModel.Format) throw new ArgumentOutOfRangeException(nameof(InputModel.Format), $"The given format is {InputModel.Format} is not supported. Image must have pixel color format {PixelColorFormat.Gray8} or {PixelColorFormat.Gray16}.");
            // The native routine writes into OutputModel.Data, so both models must hold the same
            // array reference. Two arrays with equal contents still fail this check.
            if (InputModel.Data != OutputModel.Data) throw new InvalidOperationException($"The referenced {nameof(InputModel)}.{nameof(InputModel.Data)} and {nameof(OutputModel)}.{nameof(OutputModel.Data)} models must be identical");

            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    // The output's MaxGrayValue sets the upper bound that each value is inverted
                    // against.
                    FilterWrapper.ManagedFilter.ApplyInversionToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
                case PixelColorFormat.Gray16:

                    FilterWrapper.ManagedFilter.ApplyInversionToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
            }
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            return other is InversionFilter;
        }

        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        static void DefineMapV1()
        {
            // Registered as version 1 under a literal type name that does not change if the class
            // is renamed.
            Mapper.DefineMap<InversionFilter>(1, "Evvovik.Business.Filters.InversionFilter", true);
        }
    }
}
