using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Memory;
using VelnoLin.Tools.Extensions.Mixins;
using Xunit;

namespace Tools.Tests
{
    public class MemoryAndMixinTests
    {
        [Fact]
        public void MemCostToken_SumAddsPermanentCostsAndPeaksOnTopOfWhatEarlierStepsKeep()
        {
            // Each step's peak is its own peak plus the permanent costs of all earlier steps, and
            // the sum keeps the largest of these.
            var tokens = new[]
            {
                new MemCostToken(100, 300), // peak 300 while loading, keeps 100
                new MemCostToken(50, 500),  // runs on top of 100: peak 600
                new MemCostToken(200, 200), // runs on top of 150: peak 350
            };

            MemCostToken sum = MemCostToken.Sum(tokens);

            Assert.Equal(350, sum.PermanentCostInByte);
            Assert.Equal(600, sum.LoadPeakCostInByte);
        }

        [Fact]
        public void MemCostToken_PeakIsNeverBelowPermanentCostAndNegativeCostsAreRejected()
        {
            // A peak below the permanent cost is raised to it: 80 permanent with a peak of 10
            // reports a peak of 80.
            Assert.Equal(80, new MemCostToken(80, 10).LoadPeakCostInByte);
            Assert.Throws<ArgumentOutOfRangeException>(() => new MemCostToken(-1, 10));
            Assert.Throws<ArgumentOutOfRangeException>(() => new MemCostToken(1, -10));
            // Summing no tokens gives None, not an exception.
            Assert.Equal(MemCostToken.None, MemCostToken.Sum(new MemCostToken[0]));
        }

        /// <summary>
        /// Minimal host whose container is given the host itself.
        /// </summary>
        private sealed class Host : IMixinHost
        {
            public Host() => MixinContainer = new MixinContainer(this);

            public MixinContainer MixinContainer { get; }
        }

        [Fact]
        public void MixinContainer_HoldsOneValuePerTypeUntilRemoved()
        {
            IMixinHost host = new Host();

            // Values are stored by type. The second string replaces the first, while the int sits
            // beside it.
            host.Mixin().Set("first");
            host.Mixin().Set("second");
            host.Mixin().Set(42);

            Assert.Equal("second", host.Mixin().Get<string>());
            Assert.Equal(42, host.Mixin().Get<int>());
            Assert.True(host.Mixin().Remove<string>());
            Assert.False(host.Mixin().Has<string>());
            // Removing an absent type returns false, and Get on it throws KeyNotFoundException.
            Assert.False(host.Mixin().Remove<string>());
            Assert.Throws<KeyNotFoundException>(() => host.Mixin().Get<string>());
        }
    }
}
