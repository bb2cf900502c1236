/*
 * Runs a button's command while the pointer is over it, driven by the PressedOnMouseOver attached
 * property. A plain button runs its command once. A RepeatButton gets a DispatcherTimer, recorded
 * in LookUpTable, so that OnTimeout runs the command on each tick. A timer's entry is removed by a
 * later property change that finds the pointer gone, or by a tick that finds the same.
 */
using System.Windows;
using System.Windows.Controls.Primitives;
using System.Collections.Generic;
using System.Windows.Threading;
using System;
namespace VelnoLin.Fundamentals.UI.Controls.Helper
{
    public abstract class ButtonClickHelper
    {
        public static readonly DependencyProperty PressedOnMouseOverProperty = DependencyProperty.RegisterAttached("PressedOnMouseOver", typeof(bool), typeof(ButtonClickHelper), new UIPropertyMetadata(false, OnMouseOverChanged));
        /// <summary>
        /// Maps each running timer to its RepeatButton. Finding a timer by button needs a scan, and
        /// the ContainsValue guards keep at most one timer per button.
        /// </summary>
        private static readonly Dictionary<DispatcherTimer, ButtonBase> LookUpTable = new Dictionary<DispatcherTimer, ButtonBase>();

        public static bool GetPressedOnMouseOver(UIElement target)
        {
            return (bool)target.GetValue(PressedOnMouseOverProperty);
        }

        public static void SetPressedOnMouseOver(UIElement target, bool value)
        {
            target.SetValue(PressedOnMouseOverProperty, value);
        }

        /// <summary>
        /// Runs on any change of the value, true or false. The branch is chosen by IsMouseOver, not
        /// by the new value.
        /// </summary>
        private static void OnMouseOverChanged(object d, DependencyPropertyChangedEventArgs e)
        {
            ButtonBase source = d as ButtonBase;
            if (source == null)
                return;

            if (source.IsMouseOver)
            {
                RepeatButton repeatButton = source as RepeatButton;
                if (repeatButton == null)
                {
                    ExecuteButton(source);
                    return;
                }
                if (LookUpTable.ContainsValue(repeatButton))
                    return;
                DispatcherTimer key = new DispatcherTimer();
                key.Tick += new EventHandler(OnTimeout);
                // RepeatButton.Interval is in milliseconds, so an Interval of 33 gives a tick
                // about every 33 ms.
                key.Interval = TimeSpan.FromMilliseconds(repeatButton.Interval);
                LookUpTable.Add(key, repeatButton);
                key.Start();
                repeatButton.Focus();
            }
            else
            {
                if (!LookUpTable.ContainsValue(source))
                    return;
                DispatcherTimer key = (DispatcherTimer)null;
                foreach (DispatcherTimer dispatcherTimer in LookUpTable.Keys)
                {
                    if (LookUpTable.TryGetValue(dispatcherTimer, out var button) && button == source)
                    {
                        key = dispatcherTimer;
                        break;
                    }
                }
                if (key == null)
                    return;
                key.Stop();
                key.Tick -= new EventHandler(OnTimeout);
                LookUpTable.Remove(key);
            }
        }

        private static void OnTimeout(object sender, object e)
        {
            if (!(sender is DispatcherTimer key))
                return;
            if (!LookUpTable.TryGetValue(key, out ButtonBase button))
                return;
            // The timer stops and drops its entry on the first tick after the pointer has left.
            if (button.IsMouseOver)
            {
                ExecuteButton(button);
                return;
            }
            key.Tick -= new EventHandler(OnTimeout);
            key.Stop();
            LookUpTable.Remove(key);
        }

        private static void ExecuteButton(ButtonBase button)
        {
            // The button itself, not its CommandParameter, is passed to CanExecute and Execute. A
            // missing command or a false CanExecute skips the call.
            if (button == null || button.Command == null || !button.Command.CanExecute(button))
                return;
            var param = button.Command;
            param.Execute(button);
        }
    }
}
