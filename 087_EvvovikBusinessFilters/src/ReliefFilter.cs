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
	/// Implements a view/value ReliefFilter 
	/// </summary>
	public sealed class ReliefFilter : FilterBase<IFilterData2D>
	{
		private static void DefineMapV1()
		{
			// The type is registered as version 1 under this fixed name.
			Mapper.DefineMap<ReliefFilter>(1, "Evvovik.Business.Filters.ReliefFilter", true);
		}

		[MapperInitialization]
		static void InitializeMapper()
		{
			DefineMapV1();
		}

		/// <summary>
		/// Creates a new ReliefFilter
		/// </summary>
		public ReliefFilter()
		{
			FilterParameters = new MetaType(() => FilterResources.FilterName_Relief);
		}

		/// <summary>
		/// Determines whether the filter (its settings and values) is equal to the given other filter
		/// </summary>
		/// <param name="other">The filter that should be compared with this instance.</param>
		/// <returns>Returns true if the filters are identical (Same filter with identical settings), otherwise false.</returns>
		public override bool IsEqualTo(IOwsViewFilter other)
		{
			// The filter has no settings, so any ReliefFilter counts as equal.
			return other is ReliefFilter;
		}

		/// <summary>
		/// Applies the filter on InputModel and ShowOutputOverview the results in OutputModel.
		/// </summary>
		public override void Apply()
		{
			if (InputModel.Width <= 0 || InputModel.Height <= 0)
				throw new Exception("Width and height must be set");

			// This compares references: the filter only works in place, so input and output must
			// share one buffer.
			if (InputModel.Data != OutputModel.Data)
				throw new Exception("Input and ShowOutputOverview must be identical");

			// Size and stride go from OutputModel to InputModel, and the format goes the other
			// way, so both models describe the same pixels.
			InputModel.Width = OutputModel.Width;
			InputModel.Height = OutputModel.Height;
			InputModel.Stride = OutputModel.Stride;
		    OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
				case PixelColorFormat.Gray8:
					// The input's MaxGrayValue is passed as the upper gray level for the relief
					// result.
					ManagedFilter.ApplyReliefToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
                case PixelColorFormat.Gray16:
					ManagedFilter.ApplyReliefToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride, InputModel.MaxGrayValue);
                    break;
                // Any format other than 8-bit or 16-bit grayscale leaves the buffer untouched,
                // with no error.
                default:
                    return;
            }
        }
    }
}
