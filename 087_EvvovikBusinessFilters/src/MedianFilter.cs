using System;
using FilterWrapper;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.TypeMapping;
using VelnoLin.Tools.ParameterTypeSystem;
using Evvovik.Filters.Resources.Properties;

namespace Evvovik.Business.Filters
{
	/// <summary>
	/// Implements a view/value MedianFilter 
	/// </summary>
	public sealed class MedianFilter : FilterBase<IFilterData2D>
	{
		[MapperInitialization]
		static void InitializeMapper()
		{
			DefineMapV1();
		}

		private static void DefineMapV1()
		{
			Mapper.DefineMap<MedianFilter>(1, "Evvovik.Business.Filters.MedianFilter", true);
		}

		/// <summary>
		/// Creates a new MedianFilter
		/// </summary>
		public MedianFilter()
		{
			FilterParameters = new MetaType(() => FilterResources.FilterName_NoiseReduction);
		}

		/// <summary>
		/// Determines whether the filter (its settings and values) is equal to the given other filter
		/// </summary>
		/// <param name="other">The filter that should be compared with this instance.</param>
		/// <returns>Returns true if the filters are identical (Same filter with identical settings), otherwise false.</returns>
		public override bool IsEqualTo(IOwsViewFilter other)
		{
			// The filter has no settings, so any MedianFilter counts as equal.
			return other is MedianFilter;
		}

		/// <summary>
		/// Applies the filter on InputModel and ShowOutputOverview the results in OutputModel.
		/// </summary>
		public override void Apply()
		{
			// Width and height are checked on InputModel before anything else, so a zero or
			// negative size throws and nothing is copied or filtered.
			if (InputModel.Width <= 0 || InputModel.Height <= 0)
				throw new Exception("Width and height must be set");

			// This compares references: the filter only works in place, so input and output must
			// share one pixel buffer.
			if (InputModel.Data != OutputModel.Data)
				throw new Exception("Input and ShowOutputOverview must be identical");

			// Size and stride go from OutputModel to InputModel, and the format goes the other
			// way, so both models describe the shared buffer the same way.
			InputModel.Width = OutputModel.Width;
		    InputModel.Height = OutputModel.Height;
			InputModel.Stride = OutputModel.Stride;
			OutputModel.Format = InputModel.Format;

			switch (InputModel.Format)
            {
                // The native routine works directly on the shared buffer and uses the output's
                // width, height and stride.
                case PixelColorFormat.Gray8:
                    ManagedFilter.ApplyMedianToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
                    break;
                case PixelColorFormat.Gray16:
                    ManagedFilter.ApplyMedianToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
                    break;
                // Any format other than 8-bit or 16-bit grayscale leaves the buffer untouched,
                // with no error.
                default:
                    return;
            }
        }
	}
	
}
