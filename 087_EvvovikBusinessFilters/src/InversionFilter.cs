/*
 * Validates a 2D gray image whose input and output models share one buffer, then hands it to a
 * managed routine chosen by pixel format, so the filter works in place. Apply checks, in order,
 * for data, nonzero width and height, a Gray8 or Gray16 format, and identical input and output
 * data pointers, throwing on the first failure. Only then does it copy the output's geometry into
 * the input, set the output format from the input and dispatch. A static mapper hook registers the
 * type under map version 1, and equality is by type alone.
 */
using System;
using Evvovik.Filters.Resources.Properties;
using FilterWrapper;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Media = VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// A filter that inverts the input pixel. Operates both for gray8 and gray16 images.
    /// </summary>
    public sealed class InversionFilter : FilterBase<IFilterData2D>
    {
        public InversionFilter()
        {
            // The name is supplied as a delegate over the resource, so MetaType decides when the
            // resource string is read.
            FilterParameters = new MetaType(() => FilterResources.FilterName_Inversion);
        }

        public override void Apply()
        {
            // A missing model and a zero data pointer both raise the same exception, naming
            // InputModel.
            if (InputModel == null || InputModel.Data == IntPtr.Zero)
                throw new ArgumentNullException("InputModel", "No input data available, i.e. InputModel or Data is null.");

            if (InputModel.Width == 0)
                throw new ArgumentOutOfRangeException("Width", "The width of the input model must be set.");

            if (InputModel.Height == 0)
                throw new ArgumentOutOfRangeException("Height", "The height of the input model must be set.");

            // The format is checked before any model is modified, so an unsupported format leaves
            // both models untouched.
            switch(InputModel.Format)
            {
                case Media.PixelColorFormat.Gray8:
                case Media.PixelColorFormat.Gray16:
                    break;
                default:
                    throw new ArgumentOutOfRangeException("Format", String.Format("The given format is {0} is not supported. Image must have pixel color format {1} or {2}.", InputModel.Format, Media.PixelColorFormat.Gray8, Media.PixelColorFormat.Gray16));
            }

            // The routines below write through OutputModel.Data, so this ensures the pixels
            // processed are the input's own; a separate output buffer is rejected rather than
            // filled.
            if (InputModel.Data != OutputModel.Data)
                throw new InvalidOperationException("The referenced InputModel.Data and OutputModel.Data models must be identical");

            // Afterwards both models report the output's width, height and stride, while the
            // format flows from input to output.
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            // Only the two formats accepted above reach here, so no default branch is needed.
            switch (InputModel.Format)
            {
                case Media.PixelColorFormat.Gray8:
                    ManagedFilter.ApplyInversionToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
                case Media.PixelColorFormat.Gray16:
                    ManagedFilter.ApplyInversionToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
                    break;
            }
        }

        /// <summary>
        /// Any two instances compare equal because nothing but the type is compared.
        /// </summary>
        public override bool IsEqualTo(IOwsViewFilter other) => other is InversionFilter;

        /// <summary>
        /// Type map V1.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        #region Mapper Helpers

        /// <summary>
        /// Defines the mapper maps for V1.
        /// </summary>
        private static void DefineMapV1()
        {
            Mapper.DefineMap<InversionFilter>(1, "Evvovik.Business.Filters.InversionFilter", true);
        }

        #endregion
    }
}
