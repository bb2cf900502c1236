/*
 * Runs a CLAHE pass in place on a grayscale 2D image via ManagedFilter. Apply requires a nonzero
 * input size and one data buffer shared by input and output, copies the output's geometry onto the
 * input, then picks the 8- or 16-bit routine by pixel format.
 */
using FilterWrapper;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Filters.Resources.Properties;
using System;

namespace Evvovik.Business.Filters
{
    /// <summary>
    /// Filter CLAHEFilter
    /// </summary>
    public sealed class CLAHEFilter : FilterBase<IFilterData2D>
    {
        #region Mapping

        [MapperInitialization]
        static private void InitializeMapper()
        {
            DefineMapV1();
        }

        static private void DefineMapV1()
        {
            // Registers this type under map version 1, keyed by its full type name.
            Mapper.DefineMap<CLAHEFilter>(1, typeof(CLAHEFilter).FullName, true);
        }

        #endregion Mapping

        public CLAHEFilter()
        {
            // The lambda looks up the localized name each time it runs, not when the filter is
            // built.
            FilterParameters = new MetaType(() => FilterResources.FilterName_OptimizationContrast);
        }

        public override void Apply()
        {
            var format = InputModel.Format;

            if (InputModel.Width == 0 || InputModel.Height == 0)
            {
                throw new Exception("Width and height must be set");
            }

            // The routines below write only to OutputModel.Data, so one shared buffer makes the
            // result show through both models.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            // Formats other than Gray8 and Gray16 leave the buffer unchanged and raise no error.
            if (format == PixelColorFormat.Gray8)
            {
                ManagedFilter.ApplyCLAHEToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
            }
            else if (format == PixelColorFormat.Gray16)
            {
                ManagedFilter.ApplyCLAHEToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, OutputModel.MaxGrayValue);
            }
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            // The filter holds no settings, so any two instances are treated as equal.
            return other is CLAHEFilter;
        }
    }
}
