using System.Windows.Input;

using VelnoLin.Business.MediaManagement.Interaction;

namespace Evvovik.MediaDisplay
{
    /// <summary>
    /// The interaction for multi select.
    /// </summary>
    public class MultiSelectInteraction : CustomInteraction
    {
        /// <summary>
        /// Gets the custom cursor.
        /// </summary>
        /// <returns>The custom cursor.</returns>
        public override Cursor CustomCursor()
        {
            // The hand cursor stands for the whole time this interaction is active, so every
            // pointer position shows it.
            return Cursors.Hand;
        }
    }
}
