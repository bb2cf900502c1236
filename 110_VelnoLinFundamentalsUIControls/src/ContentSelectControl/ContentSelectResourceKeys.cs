/*
 * Defines a component resource key whose id is a fresh object, so only this field matches it.
 */
using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.ContentSelectControl
{
    public abstract class ContentSelectResourceKeys
    {
        public static readonly ComponentResourceKey ImageTemplateKey =
            new ComponentResourceKey(typeof(ContentSelectResourceKeys), new object());
    }
}
