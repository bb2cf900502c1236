using Evvovik.GrayScaleEditor;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The grayscale editor's rule between the adjuster's two thresholds and the gray value window.
    /// </summary>
    public class GrayscaleWindowTests
    {
        [Fact]
        public void Thresholds_give_the_window_between_them_and_back()
        {
            // Centre is (0.2 + 0.6) / 2 = 0.4 and width is 0.6 - 0.2 = 0.4. The comparison uses 10
            // decimal places to absorb floating point rounding.
            var (center, width) = GrayscaleWindow.FromThresholds(0.2, 0.6);

            Assert.Equal(0.4, center, 10);
            Assert.Equal(0.4, width, 10);

            var (left, right) = GrayscaleWindow.ToThresholds(center, width);
            Assert.Equal(0.2, left, 10);
            Assert.Equal(0.6, right, 10);
        }

        [Fact]
        public void Crossed_thresholds_are_ordered_and_kept_within_the_value_range()
        {
            // The thresholds are swapped into order, and then 1.3 is clamped to 1 and -0.2 to 0.
            var (left, right) = GrayscaleWindow.NormalizeThresholds(1.3, -0.2);

            Assert.Equal(0d, left);
            Assert.Equal(1d, right);
        }

        [Fact]
        public void Thresholds_at_one_place_still_give_the_minimum_width()
        {
            // Equal thresholds would give a width of 0, so MinimumWidth is used instead.
            var (center, width) = GrayscaleWindow.FromThresholds(0.5, 0.5);

            Assert.Equal(0.5, center, 10);
            Assert.Equal(GrayscaleWindow.MinimumWidth, width);
        }

        [Fact]
        public void A_window_reaching_past_the_value_range_gives_thresholds_at_its_ends()
        {
            // A centre of 0.9 with a half width of 0.3 spans 0.6 to 1.2, and the right end is
            // clamped to 1.
            var (left, right) = GrayscaleWindow.ToThresholds(0.9, 0.6);

            Assert.Equal(0.6, left, 10);
            Assert.Equal(1d, right);
        }
    }
}
