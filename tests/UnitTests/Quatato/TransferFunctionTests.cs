using System;
using Evvovik.Quatato.Domain;
using Xunit;

namespace UnitTests.Quatato
{
    public class TransferFunctionTests
    {
        [Fact]
        public void GrayGammaElement_NormalisesRaisesToGammaAndScales()
        {
            var element = new TransferFuncElementGrayGamma(0, 100, 2.0, 200.0);

            // (25 - 0) / (100 - 0) = 0.25, squared 0.0625, times 200 gives 12.5.
            Assert.Equal(12.5, element.GetValue(25), 10);
            // The upper bound is inclusive: 1 squared times 200 gives 200.
            Assert.Equal(200.0, element.GetValue(100), 10);
            // Outside the range the gray element gives its out-of-range value 0.
            Assert.Equal(0.0, element.GetValue(101));
        }

        [Fact]
        public void GrayGammaElement_EmptyRangeGivesOutOfRangeValue()
        {
            // Min equals max, so there is no range to normalise over.
            var element = new TransferFuncElementGrayGamma(5, 5, 2.0, 200.0);

            Assert.Equal(element.OutOfRangeValue, element.GetValue(5));
        }

        [Fact]
        public void ProjectionGammaModel_UpdateBuildsOneGammaElementAndNotifies()
        {
            var model = new TFModelProjectionGamma(0.25, 0.75, 2.0);
            var notified = 0;
            model.TransferFunctionModelUpdated += (s, e) => notified++;

            // Updating twice still leaves a single element, but raises the event each time.
            model.Update();
            model.Update();

            var element = Assert.Single(model.Elements);
            Assert.Equal(0.25, element.MinInput);
            Assert.Equal(0.75, element.MaxInput);
            // (0.5 - 0.25) / 0.5 = 0.5, squared, times the end value 1.
            Assert.Equal(0.25, element.GetValue(0.5), 10);
            Assert.Equal(2, notified);
        }
    }
}
