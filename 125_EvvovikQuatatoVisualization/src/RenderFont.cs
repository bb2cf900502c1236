/*
 * Abstract text renderer bound to one typeface and pixel size, plus a cache that hands out one
 * renderer per typeface and size pair. The cache creates fonts lazily through a creator delegate
 * passed in by the caller, and keeps them for its whole lifetime.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Collections.Generic;

using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Visualization
{
    public abstract class RenderFont
    {
        public abstract void RenderText(string text, Point pos, ArgbColor color);
        
        public abstract void RenderText(string text, Point pos, ArgbColor color, System.Windows.Media.Media3D.Matrix3D transformation);

        public abstract void RenderText(string text, Rect rect, ArgbColor color, System.Windows.Media.Media3D.Matrix3D transformation);

        /// <summary>
        /// Returns the measured size of the text when it is laid out within maxWidth.
        /// </summary>
        public abstract Size CalculateTextRect(string text, int maxWidth);
        
        private Typeface m_Typeface;
        
        public Typeface Typeface
        {
            get { return m_Typeface; }
            // Private setters mean the typeface and size are fixed once the constructor sets them.
            private set { m_Typeface = value; }
        }

        private int m_Size;
        public int Size
        {
            get { return m_Size; }
            private set { m_Size = value; }
        }

        protected RenderFont(Typeface typeface, int size)
        {
            Typeface = typeface;
            Size = size;
        }
    }

    public class RenderFontCache
    {
        public RenderFontCache(Func<Typeface, int, RenderFont> renderFontCreator)
        {
            m_CachedFonts = new Dictionary<Tuple<Typeface, int>, RenderFont>();
            m_RenderFontCreator = renderFontCreator;
        }

        /// <summary>
        /// Keyed by typeface and size together; Tuple equality compares both parts, so equal
        /// typefaces share an entry.
        /// </summary>
        private Dictionary<Tuple<Typeface, int>, RenderFont> m_CachedFonts;

        private Func<Typeface, int, RenderFont> m_RenderFontCreator;

        /// <summary>
        /// The lock makes lookup and insertion one step, so concurrent callers get the same
        /// instance. The creator runs under the lock, at most once per key, because entries are
        /// never removed.
        /// </summary>
        public RenderFont GetFont(Typeface typeface, int size)
        {
            lock(m_CachedFonts)
            {
            
                var fontKey = Tuple.Create(typeface, size);
                RenderFont res;
                if (!m_CachedFonts.TryGetValue(fontKey, out res))
                {
                    res = m_RenderFontCreator(typeface,size);
                    m_CachedFonts[fontKey] = res;
                }
                return res;
            }
        }
    }
}
