/*
 * Attached properties that let an Accordion save and restore which items are selected, through an
 * IAccordionStateKeeper. IsEnabled hooks SelectionChanged so that each change writes a fresh
 * configuration to the keeper. Replacing the keeper saves the current state to the old one and
 * then loads the new one's state. That state goes into Accordion.ItemsStates, which is reached
 * through the type, so it is shared by all accordions and keyed by item id.
 */
using System.Windows;
using System.Windows.Controls;
using VelnoLin.Fundamentals.UI.Controls;

namespace Evvovik.Sidexis.Presentation.Common.Helpers
{
    public class AccordionHelper
    {
        /// <summary>
        /// Changing this value saves the current state to the outgoing keeper and then restores
        /// from the incoming one.
        /// </summary>
        public static readonly DependencyProperty AccordionStateKeeperProperty =
            DependencyProperty.RegisterAttached("AccordionStateKeeper", typeof(IAccordionStateKeeper), typeof(AccordionHelper), new PropertyMetadata(default(IAccordionStateKeeper), OnAccordionStateKeeperChanged));
        
        /// <summary>
        /// Defaults to false, so selections are not persisted automatically until it is set to
        /// true.
        /// </summary>
        public static readonly DependencyProperty IsEnabledProperty =
            DependencyProperty.RegisterAttached("IsEnabled", typeof(bool), typeof(AccordionHelper), new PropertyMetadata(false,OnIsEnabledChanged));
        
        public static IAccordionStateKeeper GetAccordionStateKeeper(DependencyObject obj) => 
            (IAccordionStateKeeper)obj.GetValue(AccordionStateKeeperProperty);

        public static bool GetIsEnabled(DependencyObject obj) => 
            (bool)obj.GetValue(IsEnabledProperty);

        public static void SetAccordionStateKeeper(DependencyObject obj, IAccordionStateKeeper value) =>
            obj.SetValue(AccordionStateKeeperProperty, value);

        public static void SetIsEnabled(DependencyObject obj, bool value) =>
            obj.SetValue(IsEnabledProperty, value);

        private static void HandleSelectionChanged(object sender, object eventArgs)
        {
            if (sender is not Accordion accordion)
                return;

            TryPersistState(accordion);
        }

        private static void OnAccordionStateKeeperChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (dependencyObject is not Accordion accordion)
                return;

            // The old keeper receives the current state first, so selections made under it are not
            // lost when the keeper is switched.
            if (eventArgs.OldValue is IAccordionStateKeeper oldKeeper)
            {
                TryPersistState(accordion, oldKeeper);
            }

            // A null new keeper skips restoring, and the accordion keeps its current states.
            if (eventArgs.NewValue is IAccordionStateKeeper)
            {
                TryRestoreState(accordion);
            }
        }

        private static void OnIsEnabledChanged(DependencyObject dependencyObject, DependencyPropertyChangedEventArgs eventArgs)
        {
            if (dependencyObject is not Accordion accordion)
            {
                return;
            }

            // Removing before adding keeps at most one subscription, so setting true twice still
            // persists once per change, and setting false leaves none.
            WeakEventManager<Accordion, SelectionChangedEventArgs>.RemoveHandler(accordion, nameof(Accordion.SelectionChanged), HandleSelectionChanged);

            if ((bool)eventArgs.NewValue)
                WeakEventManager<Accordion, SelectionChangedEventArgs>.AddHandler(accordion, nameof(Accordion.SelectionChanged), HandleSelectionChanged);
        }

        private static void TryPersistState(Accordion accordion)
        {
            if (GetAccordionStateKeeper(accordion) is not { } keeper) 
                return;

            TryPersistState(accordion, keeper);
        }

        private static void TryPersistState(Accordion accordion, IAccordionStateKeeper keeper)
        {
            var config = keeper.GetNewConfiguration();

            foreach (var element in accordion.Items)
            {
                // Items that don't implement IAccordionItemId, or have no generated container yet,
                // are left out of the saved configuration.
                if (element is IAccordionItemId item &&
                    accordion.ItemContainerGenerator.ContainerFromItem(item) is AccordionItemContainer container)
                {
                    config.Configuration.Add(new AccordionItemConfiguration(item.GetItemId(), container.IsSelected));
                }
            }

            keeper.SaveConfiguration(config);
        }

        private static void TryRestoreState(Accordion accordion)
        {
            var config = GetAccordionStateKeeper(accordion)?.LoadConfiguration();

            if (config != null)
            {
                foreach (var item in config.Configuration)
                {
                    // Saved entries overwrite existing ids and add new ones, and the last
                    // duplicate wins. For example, {A:false} plus the saved entries (A,true) and
                    // (B,false) becomes {A:true, B:false}.
                    if (Accordion.ItemsStates.ContainsKey(item.Id))
                    {
                        Accordion.ItemsStates[item.Id] = item.State;
                    }
                    else
                    {
                        Accordion.ItemsStates.Add(item.Id, item.State);
                    }
                }
            }

            // This runs even when nothing was loaded, so the visuals still match what ItemsStates
            // already holds.
            accordion.UpdateSelectedVisualStates();
        }
    }
}
