using System;
using System.Collections.Generic;
using VelnoLin.Shell.UserInput;
using Xunit;

namespace Shell.Tests
{
    public class UserInputControllerTests
    {
        [Fact]
        public void Input_stays_locked_until_every_lock_is_released_once()
        {
            var controller = new UserInputController(null);
            var progress = new List<bool>();
            controller.ProgressIndicationChanged += progress.Add;

            var first = controller.LockWithProgress();
            var second = controller.Lock();
            first.Dispose();
            // Disposing the same handle twice releases only one lock; otherwise the second lock
            // would be freed early and the UI would unlock.
            first.Dispose();

            Assert.True(controller.IsUiLocked());

            second.Dispose();

            Assert.False(controller.IsUiLocked());
            // Only one true/false pair is raised for the whole sequence, although two locks were
            // taken.
            Assert.Equal(new[] { true, false }, progress);
        }

        [Fact]
        public void Modal_view_gets_the_lock_handle_and_closes_with_it()
        {
            var controller = new UserInputController(null);
            var shown = new List<object>();
            var closed = new List<object>();
            controller.ModalViewShown += (view, shell, keepShell) => shown.Add(view);
            controller.ModalViewClosed += closed.Add;
            IDisposable handleOfView = null;

            // The factory receives the lock handle; disposing that handle both ends the lock and
            // closes the modal view.
            controller.Lock(handle =>
            {
                handleOfView = handle;
                return "dialog";
            }, shell: true);
            handleOfView.Dispose();

            Assert.Equal(new object[] { "dialog" }, shown);
            Assert.Equal(new object[] { "dialog" }, closed);
            Assert.False(controller.IsUiLocked());
        }

        [Fact]
        public void Locks_taken_inside_a_disposable_lock_are_handed_to_the_widget()
        {
            var controller = new UserInputController(null);

            controller.EnterDisposableLock();
            controller.Lock();
            // A lock taken between EnterDisposableLock and ExitDisposableLock is held for the
            // widget id and can be popped only once.
            var widgetLock = controller.TryPopDisposableForWidgetById("widget");
            controller.ExitDisposableLock();

            Assert.NotNull(widgetLock);
            Assert.True(controller.IsUiLocked());
            Assert.Null(controller.TryPopDisposableForWidgetById("widget"));

            // The lock stays taken after ExitDisposableLock until the widget disposes its handle.
            widgetLock.Dispose();

            Assert.False(controller.IsUiLocked());
            // ExitDisposableLock without a matching EnterDisposableLock throws.
            Assert.Throws<InvalidOperationException>(() => controller.ExitDisposableLock());
        }
    }
}
