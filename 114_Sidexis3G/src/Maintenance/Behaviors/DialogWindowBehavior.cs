/*
 * Defines attached properties that a window's markup can set to activate the window, to strip its
 * system menu (and with it the title-bar close button), and to push a dialog result into the
 * window. Each property's changes arrive through a changed callback that the static constructor
 * registers. If the window is not loaded yet, the work waits in a Loaded handler that removes
 * itself after running once. A read-only attached flag records whether the close button is hidden,
 * so a repeated request does not change the style bits again. The style changes go through user32
 * GetWindowLong and SetWindowLong on the window handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using VelnoLin.Tools.Extensions;

namespace Sidexis3G.Maintenance.Behaviors {
    public class DialogWindowBehavior {
        /// <summary>
        /// These fields are assigned in the static constructor, which runs after the field
        /// initializers, so IsHiddenCloseButtonKey already exists when its DependencyProperty is
        /// read there.
        /// </summary>
        public static readonly DependencyProperty activateDialogWindowProperty;
        public static readonly DependencyProperty hideCloseButtonProperty;
        public static readonly DependencyProperty IsHiddenCloseButtonProperty;
        public static readonly DependencyProperty dialogResultProperty;

        private const int GWL_STYLE = -16;
        /// <summary>
        /// Clearing this style bit removes the system menu, which takes the close button off the
        /// title bar with it.
        /// </summary>
        private const int WS_SYSMENU = 0x80000;

        private static readonly Type _ownerType = typeof(DialogWindowBehavior);
        /// <summary>
        /// This handler runs once: it unsubscribes itself before activating the window. It is a
        /// single static delegate instance, so the -= removes exactly the handler that was added.
        /// </summary>
        private static readonly RoutedEventHandler _activateWindowWhenLoadedAndDeregisterDelegate =
            (sender, args) => {
                if (sender is Window window) {
                    window.Loaded -= _activateWindowWhenLoadedAndDeregisterDelegate;
                    SetActiveWindow(window);
                }
            };

        /// <summary>
        /// WindowInteropHelper.Handle is zero until the native window exists, which is why hiding
        /// waits for Loaded when the window is not loaded yet.
        /// </summary>
        private static readonly RoutedEventHandler _hideWhenLoadedDelegate = (sender, args) => {
            if (sender is not Window window) return;

            HideCloseButton(window);
            window.Loaded -= _hideWhenLoadedDelegate;
        };

        private static readonly RoutedEventHandler _showWhenLoadedDelegate = (sender, args) => {
            if (sender is not Window window) return;

            ShowCloseButton(window);
            window.Loaded -= _showWhenLoadedDelegate;
        };

        private static readonly DependencyPropertyKey IsHiddenCloseButtonKey = DependencyProperty.RegisterAttachedReadOnly(
            name: "IsHiddenCloseButton",
            propertyType: typeof(bool),
            ownerType: _ownerType,
            defaultMetadata: new FrameworkPropertyMetadata(false));

        [System.Windows.AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static bool GetactivateDialogWindow(Window window) => (bool)window.GetValue(activateDialogWindowProperty);

        [System.Windows.AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static void SetactivateDialogWindow(Window window, bool value) => window.SetValue(activateDialogWindowProperty, value);

        private static void HandleActivateDialogWindowPropertyChanged(object dependencyObject, DependencyPropertyChangedEventArgs args) {
            if (dependencyObject is not Window window) return;

            // Only a change to true has an effect. Setting the property to false or clearing it
            // never deactivates the window.
            var newValue = (bool?) args.NewValue;
            if (newValue == true) {
                if (!window.IsLoaded) {
                    window.Loaded += _activateWindowWhenLoadedAndDeregisterDelegate;
                }
                else {
                    SetActiveWindow(window);
                }
            }
        }

        private static void SetActiveWindow(Window window) => window.Activate();

        [System.Windows.AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static bool GethideCloseButton(Window window) => (bool)window.GetValue(hideCloseButtonProperty);

        [System.Windows.AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static void SethideCloseButton(Window window, bool value) => window.SetValue(hideCloseButtonProperty, value);

        private static void HideCloseButtonChangedCallback(object d, DependencyPropertyChangedEventArgs e) {
            if (d is not Window { } window) return;

            var isHide = (bool)e.NewValue;
            if (isHide) {
                // If the flag is already set, the style is already stripped or the Loaded handler
                // is already attached, so a second subscription is avoided.
                if (GetIsHiddenCloseButton(window)) return;

                if (!window.IsLoaded) {
                    window.Loaded += _hideWhenLoadedDelegate;
                }
                else {
                    HideCloseButton(window);
                }
                // The flag is set right away, even when the actual hiding waits for Loaded.
                SetIsHiddenCloseButton(window, true);
            }
            else
            {
                // If the button was never hidden, there is no style to restore.
                if (!GetIsHiddenCloseButton(window)) return;

                if (!window.IsLoaded) {
                    window.Loaded -= _showWhenLoadedDelegate;
                }
                else {
                    ShowCloseButton(window);
                }
                SetIsHiddenCloseButton(window, false);
            }
        }

        private static void HideCloseButton(Window window) {
            var hwnd = new WindowInteropHelper(window).Handle;
            // The style is read, changed and written back. For example, a style that includes
            // 0x80000 and is ANDed with ~0x80000 loses only that bit, and every other style flag
            // stays as it was.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) & ~WS_SYSMENU);
        }

        private static void ShowCloseButton(Window window) {
            var hwnd = new WindowInteropHelper(window).Handle;
            // The OR sets the system-menu bit again and leaves every other bit unchanged.
            SetWindowLong(hwnd, GWL_STYLE, GetWindowLong(hwnd, GWL_STYLE) | WS_SYSMENU);
        }

        [System.Windows.AttachedPropertyBrowsableForType(typeof(System.Windows.Window))]
        public static bool GetIsHiddenCloseButton(Window window) => (bool)window.GetValue(IsHiddenCloseButtonProperty);
        /// <summary>
        /// This setter is private because writing needs the key, so outside code can only read the
        /// flag.
        /// </summary>
        private static void SetIsHiddenCloseButton(Window window, bool value) => window.SetValue(IsHiddenCloseButtonKey, value);

        [DllImport("user32.dll", SetLastError = true)]
        static extern int GetWindowLong(IntPtr hWnd, int nIndex);

        [DllImport("user32.dll")]
        static extern int SetWindowLong(IntPtr hWnd, int nIndex, int dwNewLong);

        private static void DialogResultChanged(object d, DependencyPropertyChangedEventArgs e) {
            // Any value that is not a bool becomes null through the as cast. WPF throws if
            // DialogResult is assigned on a window that was not opened with ShowDialog.
            d.InvokeIfTypeIs<Window>(x => x.DialogResult = e.NewValue as bool?);
        }

        /// <summary>
        /// The dialog result has a setter but no matching getter here.
        /// </summary>
        public static void SetdialogResult(Window target, bool? value) {
            target.SetValue(dialogResultProperty, value);
        }

        static DialogWindowBehavior() {
            // The default is false, and WPF calls the callback only when the value actually
            // changes, so setting false on a fresh window does nothing.
            activateDialogWindowProperty = DependencyProperty.RegisterAttached(
                name: "activateDialogWindow",
                propertyType: typeof(bool),
                ownerType: _ownerType,
                defaultMetadata: new PropertyMetadata(false, HandleActivateDialogWindowPropertyChanged));

            hideCloseButtonProperty = DependencyProperty.RegisterAttached(
                name: "hideCloseButton",
                propertyType: typeof(bool),
                ownerType: _ownerType,
                defaultMetadata: new FrameworkPropertyMetadata(false, HideCloseButtonChangedCallback));

            IsHiddenCloseButtonProperty = IsHiddenCloseButtonKey.DependencyProperty;

            dialogResultProperty = DependencyProperty.RegisterAttached(
                "dialogResult",
                typeof(bool?),
                typeof(DialogWindowBehavior),
                new PropertyMetadata(DialogResultChanged));
        }
    }
}
