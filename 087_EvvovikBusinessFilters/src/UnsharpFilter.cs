/*
 * Sets up an unsharp-mask sharpening filter over 2D gray image data. Its four integer settings
 * come from a parameters object and are registered with the type mapper as version 1 under a fixed
 * name. Apply checks the input size and that input and output share one pixel buffer, copies the
 * output geometry onto the input, and then sharpens that shared buffer in place. Equality compares
 * all four settings.
 */
using System;
using FilterWrapper;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Filters;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.ParameterTypeSystem;
using VelnoLin.Tools.TypeMapping;
using static Evvovik.Filters.Resources.Properties.FilterResources;

namespace Evvovik.Business.Filters
{
    public sealed class UnsharpFilter: FilterBase<IFilterData2D>
    {
        private int _radius1;

        private int _radius2;

        private int _amount;

        private int _threshold;

        [MapperInitialization]
        static void InitializeMapper()
        {
            // Each map version has its own method, so the mapper start-up only calls the version
            // definitions in turn.
            DefineMapV1();
        }

        static void DefineMapV1()
        {
            // The mapped properties are private, so the mapper is the only outside path by which
            // the four settings are read or written.
            Mapper.DefineMap<UnsharpFilter>(1, "Evvovik.Business.Filters.UnsharpFilter", true)
                .Prop(unsharpFilter => unsharpFilter.Amount)
                .Prop(unsharpFilter => unsharpFilter.Radius1)
                .Prop(unsharpFilter => unsharpFilter.Radius2)
                .Prop(unsharpFilter => unsharpFilter.Threshold);
        }

        public UnsharpFilter()
        {
            // The display name is passed as a lambda, so the resource string is fetched when
            // needed and not when the filter is built.
            FilterParameters = new MetaType(()=>FilterName_Sharpen);
        }

        public UnsharpFilter(UnsharpFilterParameters parameters): this()
        {
            Radius1 = parameters.Radius1;
            Radius2 = parameters.Radius2;
            Amount = parameters.Amount;
            Threshold = parameters.Threshold;
        }

        private int Radius1
        {
            get => _radius1;
            set => _radius1 = value;
        }
        private int Radius2
        {
            get => _radius2;
            set => _radius2 = value;
        }
        private int Amount
        {
            get => _amount;
            set => _amount = value;
        }
        private int Threshold
        {
            get => _threshold;
            set => _threshold = value;
        }
        public override bool IsEqualTo(IOwsViewFilter other)
        {
            // A null value or another filter type fails the pattern match and returns false.
            return other is UnsharpFilter otherUnsharpFilter
                   && Radius1 == otherUnsharpFilter.Radius1
                   && Radius2 == otherUnsharpFilter.Radius2
                   && Amount == otherUnsharpFilter.Amount
                   && Threshold == otherUnsharpFilter.Threshold;
        }

        public override void Apply()
        {
            if (InputModel.Width <= 0 || InputModel.Height <= 0)
            {
                throw new Exception("Width and height must be set");
            }

            // Comparing the buffers by reference means the filter always writes into the same
            // array it reads.
            if (InputModel.Data != OutputModel.Data)
            {
                throw new Exception("Input and ShowOutputOverview must be identical");
            }

            // The input width, height and stride are replaced by the output's, so the routine
            // below works on the output's geometry.
            InputModel.Width = OutputModel.Width;
            InputModel.Height = OutputModel.Height;
            InputModel.Stride = OutputModel.Stride;
            OutputModel.Format = InputModel.Format;

            switch (InputModel.Format)
            {
                case PixelColorFormat.Gray8:
                    ManagedFilter.ApplyUnsharpToGray8(
                        OutputModel.Data,
                        OutputModel.Width,
                        OutputModel.Height,
                        OutputModel.Stride,
                        255,
                        Radius1,
                        Radius2,
                        Amount,
                        Threshold
                        );
                    break;
                case PixelColorFormat.Gray16:
                    ManagedFilter.ApplyUnsharpToGray16(
                        OutputModel.Data,
                        OutputModel.Width,
                        OutputModel.Height,
                        OutputModel.Stride,
                        OutputModel.MaxGrayValue,
                        Radius1,
                        Radius2,
                        Amount,
                        Threshold
                    );
                    // Formats other than Gray8 and Gray16 fall through the switch and leave the
                    // pixels unchanged.
                    break;
            }
        }
    }
}
