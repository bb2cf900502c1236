/*
 * Event data that carries a rendered preview image to handlers.
 */
using System;
using System.Windows.Media.Imaging;

namespace Evvovik.Quatato.Visualization
{
    public class PreviewRenderedEventArgs : EventArgs
    {
        private readonly BitmapSource _preview;

        /// <summary>
        /// Used when there is no image; Preview then returns null.
        /// </summary>
        public PreviewRenderedEventArgs()
        {
        }

        public PreviewRenderedEventArgs(BitmapSource preview)
        {
            _preview = preview;
        }
        
        public BitmapSource Preview
        {
            get { return _preview; }
        }
    }
}
