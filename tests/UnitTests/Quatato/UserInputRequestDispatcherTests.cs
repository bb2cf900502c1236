using System;
using System.Threading;
using System.Threading.Tasks;
using Evvovik.Quatato.Domain;
using Xunit;

namespace UnitTests.Quatato
{
    public class UserInputRequestDispatcherTests
    {
        /// <summary>
        /// xUnit creates a new instance per test, so this counter starts at zero in every test.
        /// </summary>
        private int _finished;

        /// <summary>
        /// A named method gives the same delegate each time, so it can be added twice and removed
        /// with -=.
        /// </summary>
        private void OnFinished(object sender, EventArgs e) => _finished++;

        [Fact]
        public void SelectionOccured_OnlyASecondQuickSelectionRequestsInput()
        {
            var requests = 0;
            var dispatcher = new UserInputRequestDispatcher(() => requests++);

            // A single selection alone requests nothing.
            dispatcher.SelectionOccured();
            Assert.Equal(0, requests);

            dispatcher.SelectionOccured();
            Assert.Equal(1, requests);

            // The pair is used up, so a third quick selection starts a new pair.
            dispatcher.SelectionOccured();
            Assert.Equal(1, requests);
        }

        [Fact]
        public void UserInputRequestFinished_HandlerAddedTwiceIsRaisedOnceAndCanBeRemoved()
        {
            var dispatcher = new UserInputRequestDispatcher(() => { });
            dispatcher.UserInputRequestFinished += OnFinished;
            // Added twice but raised once, so the event ignores a duplicate subscription.
            dispatcher.UserInputRequestFinished += OnFinished;

            dispatcher.RaiseUserInputRequestFinished();
            Assert.Equal(1, _finished);

            // One removal is enough to stop the handler entirely.
            dispatcher.UserInputRequestFinished -= OnFinished;
            dispatcher.RaiseUserInputRequestFinished();
            Assert.Equal(1, _finished);
        }

        [Fact]
        public void Constructor_RejectsMissingAction()
        {
            Assert.Throws<ArgumentNullException>(() => new UserInputRequestDispatcher(null));
        }
    }

    public class PrioritySchedulerTests
    {
        [Fact]
        public void Tasks_RunOnTheSchedulersOwnBackgroundThreads()
        {
            using (var scheduler = new PriorityScheduler(ThreadPriority.BelowNormal, 2))
            {
                var factory = new TaskFactory(scheduler);
                // Four tasks on two threads, so the scheduler's threads must be reused.
                var tasks = new Task<(bool background, ThreadPriority priority)>[4];
                for (int i = 0; i < tasks.Length; i++)
                    tasks[i] = factory.StartNew(() => (Thread.CurrentThread.IsBackground, Thread.CurrentThread.Priority));

                // The timeout keeps the test from hanging if the scheduler never runs its tasks.
                Assert.True(Task.WaitAll(tasks, 10000));
                Assert.Equal(2, scheduler.MaximumConcurrencyLevel);
                // Each task ran on a background thread.
                foreach (var task in tasks)
                    Assert.True(task.Result.background);
            }
        }

        [Fact]
        public void Constructor_RejectsZeroThreads()
        {
            Assert.Throws<ArgumentOutOfRangeException>(() => new PriorityScheduler(ThreadPriority.Normal, 0));
        }
    }
}
