using System.ComponentModel;
using System.Runtime.CompilerServices;
using Evvovik.Sidexis.Business.Common.Tools;
using VelnoLin.Tools.Exceptions;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The compare desk keeps the display settings of its frames together through the property
    /// synchronizer: a change on one frame is carried to the others by a mapping.
    /// </summary>
    public class MediaCompareSynchronizationTests
    {
        private sealed class Frame : INotifyPropertyChanged
        {
            private double _brightness;
            private double _contrast;

            public event PropertyChangedEventHandler PropertyChanged;

            public double Brightness
            {
                get => _brightness;
                set { _brightness = value; Raise(); }
            }

            public double Contrast
            {
                get => _contrast;
                set { _contrast = value; Raise(); }
            }

            public string Label { get; set; }

            private void Raise([CallerMemberName] string name = null) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }

        // The compare desk's scalar mapping: the destination moves by the source's delta.
        private static double DeltaMapping(Frame src, Frame dst, double oldSrc, double newSrc, double oldDst) => oldDst + (newSrc - oldSrc);

        private static PropertySynchronizer<Frame> CreateSynchronizer(Frame first, Frame second)
        {
            var synchronizer = new PropertySynchronizer<Frame>(null);
            synchronizer.AddSyncProperty(frame => frame.Brightness, DeltaMapping);
            synchronizer.AddSyncProperty(frame => frame.Contrast, DeltaMapping);
            synchronizer.Add(first);
            synchronizer.Add(second);
            return synchronizer;
        }

        [Fact]
        public void ChangingOneFrame_MovesTheOtherByTheSameDelta()
        {
            var first = new Frame { Brightness = 10 };
            var second = new Frame { Brightness = 40 };
            CreateSynchronizer(first, second);

            first.Brightness = 15;

            Assert.Equal(45, second.Brightness);
            Assert.Equal(15, first.Brightness);
        }

        [Fact]
        public void PausedProperty_IsNotCarriedOver_WhileOthersStillAre()
        {
            var first = new Frame();
            var second = new Frame();
            var synchronizer = CreateSynchronizer(first, second);

            synchronizer.PauseSyncProperty(frame => frame.Brightness, true);
            first.Brightness = 5;
            first.Contrast = 3;

            Assert.Equal(0, second.Brightness);
            Assert.Equal(3, second.Contrast);
        }

        [Fact]
        public void AddingAFrameTwice_Throws()
        {
            var first = new Frame();
            var synchronizer = CreateSynchronizer(first, new Frame());

            Assert.Throws<OwsInvalidOperationException>(() => synchronizer.Add(first));
        }

        [Fact]
        public void Synchronize_CarriesTheSourcesUnchangedReferenceValueToAnAddedFrame()
        {
            var first = new Frame { Label = "first" };
            var added = new Frame { Label = "added" };
            var synchronizer = new PropertySynchronizer<Frame>(null);
            synchronizer.AddSyncProperty(frame => frame.Label);
            synchronizer.Add(first);
            synchronizer.Add(added);

            synchronizer.Synchronize(first);

            Assert.Equal("first", added.Label);
        }
    }
}
