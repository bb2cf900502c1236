using System.Windows;

namespace VelnoLin.Fundamentals.UI.Controls.PotiButton
{
    /// <summary>
    /// Resource key owner for the PotiButton styles.
    /// </summary>
    public abstract class PotiButtonResourceKeys
    {
        /// <summary>
        /// The PotiButtonThumbStyle key.
        /// </summary>
        public static readonly ComponentResourceKey PotiButtonThumbStyleKey = new ComponentResourceKey(
                                                                                  typeof(PotiButtonResourceKeys),
                                                                                  new object());
    }
}
