using System;
using System.Windows.Input;
using VelnoLin.Presentation.Common.Converters;
using VelnoLin.Tools.Context;
using Xunit;

namespace Presentation.Tests
{
    public class CommandShortcutAndCategoryTests
    {
        [Fact]
        public void CombinedCategory_HasEachPart()
        {
            // Combining with | is order independent; the test checks both orders and the text
            // form.
            var combined = ContextCategory.Workspace3D | ContextCategory.Workspace3DToolbar;

            Assert.True(combined.HasFlag(ContextCategory.Workspace3D));
            Assert.False(combined.HasFlag(ContextCategory.Workspace2D));
            Assert.True(ContextCategory.All.HasFlag(combined));
            Assert.Equal(combined, ContextCategory.Workspace3DToolbar | ContextCategory.Workspace3D);
            Assert.Equal("Workspace3D | Workspace3DToolbar", combined.ToString());
        }

        [Fact]
        public void ShortcutText_IsReadWithModifiersAndSeveralGestures()
        {
            // Gestures are separated by ';' with spaces allowed, modifier names are matched
            // without regard to case, and "1" becomes Key.D1.
            var shortcuts = OwsKeyGestureConverter.GetOwsCommandShortcutsFromString("Ctrl+Shift+F9; alt+1");

            Assert.Equal(2, shortcuts.Length);
            Assert.Equal(Key.F9, shortcuts[0].Key);
            Assert.Equal(ModifierKeys.Control | ModifierKeys.Shift, shortcuts[0].Modifiers);
            Assert.Equal(Key.D1, shortcuts[1].Key);
            Assert.Equal(ModifierKeys.Alt, shortcuts[1].Modifiers);
            // Empty text gives an empty array, not an exception.
            Assert.Empty(OwsKeyGestureConverter.GetOwsCommandShortcutsFromString(""));
        }

        [Fact]
        public void ShortcutText_WithUnknownKeyOrTwoKeys_IsRejected()
        {
            // An unknown key name, two non-modifier keys, and a modifier on its own each throw
            // FormatException.
            Assert.Throws<FormatException>(() => OwsKeyGestureConverter.GetOwsCommandShortcutsFromString("Ctrl+Nope"));
            Assert.Throws<FormatException>(() => OwsKeyGestureConverter.GetOwsCommandShortcutsFromString("A+B"));
            Assert.Throws<FormatException>(() => OwsKeyGestureConverter.GetOwsCommandShortcutsFromString("Ctrl"));
        }
    }
}
