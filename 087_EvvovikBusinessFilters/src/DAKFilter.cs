/*
 * Runs the DAK routine in place on a grayscale 2D image via ManagedFilter, with the same checks
 * and steps as the CLAHE filter but without passing MaxGrayValue. It takes a fixed literal string
 * as its display name instead of a resource lookup.
 */
using FilterWrapper;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using System;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Filter DAKFilter
    /// </summary>
    public sealed class DAKFilter : FilterBase<IFilterData2D>
    {
        #region Mapping

        [MapperInitialization]
        static private void InitializeMapper()
        {
            DefineMapV1();
        }

        static private void DefineMapV1()
        {
            Mapper.DefineMap<DAKFilter>(1, typeof(DAKFilter).FullName, true);
        }

        #endregion Mapping

        public DAKFilter()
        {
            FilterParameters = new MetaType(() => "FilterName_DAK");
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            // No settings are held, so equality is by type alone.
            return other is DAKFilter;
        }

        public override void Apply()
        {
            var format = InputModel.Format;

            // Tested on the input model, whose size is replaced by the output's just below.
            if (InputModel.Width == 0 || InputModel.Height == 0)
            {
                throw new Exception("Width and height must be set");
            }

            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            // Both models describe one buffer here, so the output's width, height and stride are
            // made to hold for the input too.
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;

            // Any other pixel format skips processing and returns without error.
            if (format == PixelColorFormat.Gray8)
            {
                ManagedFilter.ApplyDAKToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
            }
            else if (format == PixelColorFormat.Gray16)
            {
                ManagedFilter.ApplyDAKToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
            }
        }
    }
}
