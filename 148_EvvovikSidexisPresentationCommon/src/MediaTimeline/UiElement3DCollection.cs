namespace Evvovik.Sidexis.Presentation.Common.MediaTimeline
{
    using System;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;
    using System.Windows;
    using System.Windows.Markup;
    using System.Windows.Media.Media3D;

    using Evvovik.Sidexis.Presentation.Common.MediaTimeline.TimelineView;

    /// <summary>
    /// Represents a collection of <see cref="Visual3D"/> elements.
    /// </summary>
    /// <typeparam name="T">The Type of Visual3D element in the collection.</typeparam>
    [ContentProperty("Children")]
    public class UiElement3DCollection<T> : TranslatableUIElement3D where T : Visual3D
    {
        #region Static Fields

        /// <summary>
        ///  Identifies the <see cref="Children" /> dependency property.
        /// </summary>
        private static readonly DependencyProperty ChildrenProperty =
            DependencyProperty.Register("Children", typeof(ObservableCollection<T>), typeof(UiElement3DCollection<T>));

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Initializes a new instance of the <see cref="UiElement3DCollection{T}"/> class.
        /// </summary>
        protected UiElement3DCollection()
        {
            // A fresh collection is created per instance. A shared dependency property default
            // would make every instance use the same list.
            Children = new ObservableCollection<T>();
            // The handler is attached only to this first collection. If Children is later replaced
            // through the property, the new collection's changes are not turned into visual
            // children.
            Children.CollectionChanged += this.ChildrenCollectionChanged;
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the children collection. This is a dependency property.
        /// </summary>
        public ObservableCollection<T> Children
        {
            get => (ObservableCollection<T>)this.GetValue(ChildrenProperty);
            set => this.SetValue(ChildrenProperty, value);
        }

        #endregion

        #region Properties

        /// <summary>
        /// Gets the number of children visual objects.
        /// </summary>
        protected override int Visual3DChildrenCount => Children.Count;

        #endregion

        #region Methods

        /// <summary>
        /// Returns the child at the specified index.
        /// </summary>
        /// <param name="index">The index.</param>
        /// <returns>The <see cref="Visual3D"/>.</returns>
        protected override Visual3D GetVisual3DChild(int index)
        {
            return Children[index];
        }

        #endregion

        #region Methods

        /// <summary>
        /// Called when the collection changed.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The <see cref="NotifyCollectionChangedEventArgs" /> instance containing the event data.</param>
        /// <exception cref="System.InvalidOperationException">Clear operation is not allowed for UIElement3DCollection</exception>
        private void ChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                    {
                        // A plain Add has no OldItems and raises one new item, so only index 0 is
                        // attached. If several items come in one event, the rest are not attached.
                        if (e.OldItems == null)
                        {
                            AddVisual3DChild((T)e.NewItems[0]);
                        }
                        else
                        {
                            // When OldItems is present, the added item is read at NewStartingIndex
                            // - 1 within NewItems. For example, NewStartingIndex 1 reads
                            // NewItems[0].
                            AddVisual3DChild((T)e.NewItems[e.NewStartingIndex - 1]);
                        }
                        break;
                    }

                case NotifyCollectionChangedAction.Remove:
                    {
                        // Each removed item is detached from the visual tree one by one.
                        foreach (var o in e.OldItems)
                        {
                            RemoveVisual3DChild((T)o);
                        }
                        break;
                    }

                case NotifyCollectionChangedAction.Reset:
                    // Clear raises Reset without the old items, so they cannot be detached.
                    // Children therefore has to be emptied by removing items one at a time.
                    throw new InvalidOperationException("Clear operation is not allowed for UIElement3DCollection");

                default:
                    // Replace and Move are ignored, so a replaced item's visual child is neither
                    // removed nor added.
                    break;
            }
        }

        #endregion
    }
}
