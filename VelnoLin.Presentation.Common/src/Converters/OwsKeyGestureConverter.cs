using System;
using System.Collections.Generic;
using System.Windows.Input;
using VelnoLin.Tools.Commands;
using VelnoLin.Tools.Commands.Contracts;

namespace VelnoLin.Presentation.Common.Converters
{
    /// <summary>
    /// Reads command shortcuts from text such as <c>"Ctrl+Shift+F9"</c>. Several shortcuts are
    /// separated by ';' or '|'. Modifiers: Ctrl/Control, Shift, Alt, Win/Windows. Keys are names of
    /// <see cref="Key"/> (case ignored); a single digit stands for its number key (D0..D9).
    /// </summary>
    public static class OwsKeyGestureConverter
    {
        /// <summary>The shortcuts <paramref name="text"/> names; none for empty text. Throws <see cref="FormatException"/> for a part it cannot read.</summary>
        public static IOwsCommandShortcut[] GetOwsCommandShortcutsFromString(string text)
        {
            var shortcuts = new List<IOwsCommandShortcut>();
            if (string.IsNullOrWhiteSpace(text))
            {
                return shortcuts.ToArray();
            }

            foreach (var gesture in text.Split(new[] { ';', '|' }, StringSplitOptions.RemoveEmptyEntries))
            {
                if (!string.IsNullOrWhiteSpace(gesture))
                {
                    shortcuts.Add(Parse(gesture.Trim()));
                }
            }

            return shortcuts.ToArray();
        }

        private static IOwsCommandShortcut Parse(string gesture)
        {
            var modifiers = ModifierKeys.None;
            Key? key = null;
            foreach (var rawPart in gesture.Split('+'))
            {
                var part = rawPart.Trim();
                var modifier = ParseModifier(part);
                if (modifier != ModifierKeys.None)
                {
                    modifiers |= modifier;
                    continue;
                }

                if (key != null)
                {
                    throw new FormatException("A shortcut has one key only: '" + gesture + "'.");
                }

                key = ParseKey(part, gesture);
            }

            if (key == null)
            {
                throw new FormatException("The shortcut names no key: '" + gesture + "'.");
            }

            return new OwsCommandShortcut(modifiers, key.Value);
        }

        private static ModifierKeys ParseModifier(string part)
        {
            switch (part.ToUpperInvariant())
            {
                case "CTRL":
                case "CONTROL":
                    return ModifierKeys.Control;
                case "SHIFT":
                    return ModifierKeys.Shift;
                case "ALT":
                    return ModifierKeys.Alt;
                case "WIN":
                case "WINDOWS":
                    return ModifierKeys.Windows;
                default:
                    return ModifierKeys.None;
            }
        }

        private static Key ParseKey(string part, string gesture)
        {
            if (part.Length == 1 && char.IsDigit(part[0]))
            {
                part = "D" + part;
            }

            if (part.Length > 0 && !char.IsDigit(part[0]) && Enum.TryParse(part, true, out Key key) && key != Key.None)
            {
                return key;
            }

            throw new FormatException("Unknown key '" + part + "' in shortcut '" + gesture + "'.");
        }
    }
}
