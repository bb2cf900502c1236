using VelnoLin.Business.MediaManagement.Contracts.Interaction;

namespace VelnoLin.Business.MediaManagement.Interaction.Extensions
{
    /// <summary>
    /// Switches an interaction host between an interaction of a kind and the neutral interaction, as tool buttons
    /// and menu items that turn a tool on and off do.
    /// </summary>
    public static class InteractionHostExtensions
    {
        /// <summary>
        /// Whether the host's current interaction is one of <typeparamref name="TInteraction"/>.
        /// </summary>
        public static bool IsSetTo<TInteraction>(this IInteractionHost host)
            where TInteraction : IInteraction
        {
            return host?.Interaction is TInteraction;
        }

        /// <summary>
        /// Whether <see cref="Toggle{TInteraction}"/> can run: the interaction is on (it can always be turned off),
        /// or the host can handle a new one.
        /// </summary>
        public static bool CanToggle<TInteraction>(this IInteractionHost host)
            where TInteraction : IInteraction, new()
        {
            if (host == null)
            {
                return false;
            }

            return host.IsSetTo<TInteraction>() || host.CanHandleInteraction(new TInteraction());
        }

        /// <summary>
        /// Turns the interaction off (back to <see cref="NoSpecificInteraction"/>) when it is on, else sets a new one
        /// on the host.
        /// </summary>
        public static void Toggle<TInteraction>(this IInteractionHost host)
            where TInteraction : IInteraction, new()
        {
            if (host == null)
            {
                return;
            }

            if (host.IsSetTo<TInteraction>())
            {
                host.SetInteraction(new NoSpecificInteraction());
            }
            else
            {
                host.SetInteraction(new TInteraction());
            }
        }
    }
}
