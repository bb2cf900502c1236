using System;
using System.Diagnostics;
using System.Threading;
using Evvovik.Sidexis.Presentation.Common.ProgressMessages;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The progress list kept by the progress messages model's worker thread.
    /// </summary>
    public class ProgressMessagesModelTests
    {
        /// <summary>
        /// Its fixed description is how the test finds the entry in the list.
        /// </summary>
        private sealed class Token : IProgressToken
        {
            public Guid Id { get; } = Guid.NewGuid();
            public string Description => "Import";
            public string LongDescription => "Importing images";
            public float ProgressValue => 10;
        }

        [Fact]
        public void ProgressEventWithoutToken_IsIgnoredAndLaterStartsStillShow()
        {
            var events = new OwsEventAggregator();
            var model = new ProgressMessagesModel(null, events);

            // A null token must neither stop the worker thread nor keep the later start from
            // showing.
            events.GetEvent<ProgressEvent>().Publish(null);
            events.GetEvent<ProgressStartEvent>().Publish(new Token());

            var watch = Stopwatch.StartNew();
            // The list is updated on the model's worker thread, so this polls for up to 5 s
            // instead of asserting at once.
            while (model.GetCurrentProgressesCopy().Count == 0 && watch.ElapsedMilliseconds < 5000)
                Thread.Sleep(20);
            Assert.Equal("Import", Assert.Single(model.GetCurrentProgressesCopy()).Description);
        }
    }
}
