using System.Windows.Input;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction.Extensions
{
    /// <summary>
    /// The mouse cursor that shows which interaction is active.
    /// </summary>
    public static class InteractionExtensions
    {
        /// <summary>
        /// The mouse cursor shown while <paramref name="interaction"/> is active: the arrow without a
        /// specific interaction, the sizing cross while brightness and contrast are adjusted, the
        /// cross hair for any other (measuring, drawing, ...).
        /// </summary>
        public static Cursor ToCursor(this IInteraction interaction)
        {
            switch (interaction)
            {
                case null:
                case NoSpecificInteraction _:
                    return Cursors.Arrow;
                case BrightnessContrastAdjustmentInteraction _:
                    return Cursors.SizeAll;
                default:
                    return Cursors.Cross;
            }
        }
    }
}
