using System;
using System.Reflection;
using System.Threading;
using System.Windows;
using Business.Tests;
using Evvovik.Sidexis.Presentation.Common.Contracts;
using Evvovik.Sidexis.Presentation.Common.MediaTimeline;
using Xunit;

namespace Presentation.Tests
{
    public class TimelineSceneClickTests
    {
        /// <summary>
        /// The timeline's selection rules live only in the WPF scene (TimelineScene, whose containers
        /// need a running Application), so this runs where WPF does.
        /// </summary>
        [WpfFact]
        public void A_click_in_the_media_timeline_activates_the_image_and_selects_it()
        {
            // Exceptions thrown on the STA thread do not reach xUnit, so they are caught and
            // asserted after the join.
            Exception failure = null;
            var isSelected = false;
            var thread = new Thread(() =>
            {
                try
                {
                    // Only one Application may exist per AppDomain, so it is created only if none
                    // exists yet.
                    if (Application.Current == null)
                    {
                        new Application();
                    }

                    // Declared before creation, so the Equals handler can compare against this
                    // very instance.
                    ITimelineItemViewModelBase clicked = null;
                    clicked = ProxyFake<ITimelineItemViewModelBase>.Create(
                        ("Equals", args => args[0] == clicked),
                        ("set_IsSelected", args => isSelected = (bool)args[0]));
                    var scene = new TimelineScene();
                    const BindingFlags NonPublic = BindingFlags.NonPublic | BindingFlags.Instance;
                    // The container is a private field, reached by reflection.
                    var container = (TimelineContainer)typeof(TimelineScene).GetField("CoverflowsMediaContainer", NonPublic).GetValue(scene);
                    container.Data = new[] { new CoverflowViewModel(new[] { clicked }, DateTime.Today, 0) };

                    // The container hands an image's click on as its ItemClickedEvent.
                    typeof(TimelineContainer).GetMethod("ItemOnItemClickedEvent", NonPublic).Invoke(container, new object[] { new ImageItemInteractionEventArgs(null, clicked) });
                }
                catch (Exception exception)
                {
                    failure = exception;
                }
            });
            // WPF objects require an STA thread.
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Joined before asserting, because isSelected is written on that thread.
            thread.Join();

            Assert.Null(failure);
            Assert.True(isSelected);
        }
    }
}
