/*
 * Exposes one shared ComponentResourceKey that resource dictionaries can use to register and find
 * a style.
 */
using System.Windows;

namespace Evvovik.Sidexis.UIControls.PotiButton
{
    public static class PotiButtonResourceKeys
    {
        public static readonly ComponentResourceKey PotiButtonThumbStyleKey = new ComponentResourceKey(typeof(PotiButtonResourceKeys), new object());
    }
}
