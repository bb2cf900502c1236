/*
 * Runs an in-place blur on a 2D gray image whose input and output models share one buffer,
 * dispatching on pixel format to a managed routine. Apply checks for nonzero dimensions and that
 * both models reference the same data. It then aligns the input's geometry with the output's,
 * copies the format to the output and dispatches. Equality is by type, and a static mapper hook
 * registers the type under map version 1.
 */
using System;
using FilterWrapper;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Filters.Resources.Properties;
using Media = VelnoLin.Tools.Extensions.Media;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// A blur filter.
    /// </summary>
    public sealed class LowPassFilter : FilterBase<IFilterData2D>
    {
        /// <summary>
        /// Type map V1.
        /// </summary>
        [MapperInitialization]
        private static void InitializeMapper()
        {
            DefineMapV1();
        }

        public LowPassFilter()
        {
            FilterParameters = new MetaType(() => FilterResources.FilterName_Blur);
        }

        /// <summary>
        /// Executes the filter.
        ///
        /// If something goes wrong while processing the filter, an exception is thrown instead of returning false
        /// </summary>
        public override void Apply()
        {
            // A zero in either dimension stops the filter before any model is changed; both
            // failures here throw plain Exception.
            if (InputModel.Height == 0 || InputModel.Width == 0)
                throw new Exception("Width and height must be set");

            // The format is captured before alignment, and OutputModel.Format is set from the same
            // value below, so both agree on the routine chosen.
            var inputFormat = InputModel.Format;

            if (InputModel.Data != OutputModel.Data)
                throw new Exception("Input and ShowOutputOverview must be identical");

            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            if (inputFormat == Media.PixelColorFormat.Gray8)
            {
                ManagedFilter.ApplyLowPassToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
                return;
            }
            // Any format other than Gray8 or Gray16 returns without calling a routine, after the
            // geometry and format assignments above have already run.
            if (inputFormat == Media.PixelColorFormat.Gray16)
            {
                // Unlike the Gray8 call, the Gray16 routine also takes a maximum gray value, read
                // here from the input model.
                ManagedFilter.ApplyLowPassToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                return;
            }
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            return other is LowPassFilter;
        }

        #region Mapper Helpers

        /// <summary>
        /// Defines the mapper maps for V1.
        /// </summary>
        private static void DefineMapV1()
        {
            Mapper.DefineMap<LowPassFilter>(1, "Evvovik.Business.Filters.LowPassFilter", true);
        }

        #endregion
    }
}
