/*
 * Applies a DAK operation in place to an 8- or 16-bit grayscale image held in a buffer shared by
 * the input and output models. Apply checks the size and the shared buffer, copies the output
 * geometry onto the input model, and sets the output format from the input. It then calls the
 * Gray8 or Gray16 routine without a maximum gray value. The display name is a literal string, not
 * a resource lookup.
 */
using System;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using Evvovik.Business.Filters;

namespace Evvovik.Business.Filters
{
    public sealed class DAKFilter : FilterBase<IFilterData2D>
    {
        [MapperInitialization]
        static void InitializeMapper()
        {
            DefineMapV1();
        }

        public DAKFilter()
        {
            FilterParameters = new MetaType(() => "FilterName_DAK");
        }

        public override bool IsEqualTo(IOwsViewFilter other)
        {
            return other is DAKFilter;
        }


        public override void Apply()
        {
            var input = InputModel.Data;
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // Filtering happens in place on OutputModel.Data, so a separate output buffer throws
            // here.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }


            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;

            OutputModel.Format = InputModel.Format;
            // Any format besides Gray8 and Gray16 skips both cases and leaves the pixels
            // unchanged.
            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:

                    FilterWrapper.ManagedFilter.ApplyDAKToGray8(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
                    break;
                case PixelColorFormat.Gray16:

                    FilterWrapper.ManagedFilter.ApplyDAKToGray16(OutputModel.Data, OutputModel.Width, OutputModel.Height, OutputModel.Stride);
                    break;
            }
        }

        static void DefineMapV1()
        {
            // The type name is a literal, so renaming the class does not change the key it is
            // registered under.
            Mapper.DefineMap<DAKFilter>(1, "Evvovik.Business.Filters.DAKFilter", true);
        }
    }
}
