using System;
using System.Collections.Generic;
using System.Windows.Media;
using Evvovik.Quatato.Utilities;

namespace Evvovik.Quatato.Domain
{
    /// <summary>
    /// Base abstract class for the Color Tranfer Function Models.
    /// Provides basic functionallity to update a tf after setting properties inside a transfer Function.
    /// Only sets the model to be consitent several extending classes need to be implements to make the Model useable in models.
    /// </summary>
    public abstract class TFModelVolumeColorBase : ITransferFuncModelColor
    {
        #region Member

        private EventHandler m_TransferFunctionModelUpdated;


        /// <summary>
        /// The LUT cache stored in a list.
        /// </summary>
        private IList<TransferFuncElementColor> m_TransferFunctionLUTElements;

        #endregion
        #region Public Event

        /// <summary>
        /// Event indicating that the transfer function was
        /// modified, and storages can be cashe is invalid
        /// and mus be replaced've
        /// </summary>
        public event EventHandler TransferFunctionModelUpdated
        {
            // Lock-free add: the combined delegate is stored only if the field still holds the
            // handler read before; otherwise the loop retries with the newer value, so concurrent
            // subscriptions are not lost.
            add
            {
                EventHandler preveousEventHandler;
                EventHandler actualEventHandler = m_TransferFunctionModelUpdated;
                EventHandler combinedEventHandler;
                bool added = false;

                while (!added)
                {
                    preveousEventHandler = actualEventHandler;
                    combinedEventHandler = (EventHandler) Delegate.Combine(preveousEventHandler, value);
                    actualEventHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_TransferFunctionModelUpdated,
                            combinedEventHandler, preveousEventHandler);

                    if (ReferenceEquals(actualEventHandler, preveousEventHandler))
                        added = true;
                }
            }
            // Same compare-and-swap retry as add; removing a handler that was never added leaves
            // the field as it was and the loop ends on the first pass.
            remove
            {
                EventHandler preveousEventHandler;
                EventHandler actualEventHandler = m_TransferFunctionModelUpdated;
                EventHandler removedEventHandler;
                bool removed = false;

                while (!removed)
                {
                    preveousEventHandler = actualEventHandler;
                    removedEventHandler = (EventHandler) Delegate.Remove(preveousEventHandler, value);
                    actualEventHandler =
                        System.Threading.Interlocked.CompareExchange(ref m_TransferFunctionModelUpdated,
                            removedEventHandler, preveousEventHandler);

                    if (ReferenceEquals(actualEventHandler, preveousEventHandler))
                        removed = true;
                }
            }
        }
        #endregion

        /// <summary>
        /// Constructor for the transfer function model.
        /// Setting the member variables
        /// </summary>
        protected TFModelVolumeColorBase()
        {
            // Initialize the list.
            TransferFunctionLUTElements = new List<TransferFuncElementColor>();
        }
        

        #region Public Properties
        
        /// <summary>
        /// Gets the transfer function elements.
        /// </summary>
        /// <value>The transfer function elements.</value>
        public IEnumerable<ITransferFuncElement<double, ArgbColor>> Elements => TransferFunctionLUTElements;

        /// <summary>
        /// Gets or sets the transfer function LUT elements.
        /// </summary>
        /// <value>The transferFunction elements.</value>
        protected IList<TransferFuncElementColor> TransferFunctionLUTElements
        {
            // The setter replaces the whole list; Elements reads through this property, so callers
            // see the new list from then on.
            get => m_TransferFunctionLUTElements;
            set => m_TransferFunctionLUTElements = value;
        }
        #endregion


        /// <summary>
        /// Force the update of the transfer function model Has to be called in case transfer function of the tfModel was
        /// manipulated. Must be updated manualy to prevent updateing many times.
        /// </summary>
        public void Update()
        {
            // The list is rebuilt before the event fires so that handlers reading Elements see the
            // updated elements.
            UpdateTransferFunctionList();
            RaiseTransferFunctionModelUpdated();
        }

        /// <summary>
        /// Has to be implemented to update the TransferFunctionList on updates.
        /// </summary>
        protected abstract void UpdateTransferFunctionList();

        /// <summary>
        /// Method to raise the Transfer Function model changed Event.
        /// </summary>
        protected void RaiseTransferFunctionModelUpdated()
        {
            // Avoid race conditions.
            EventHandler handler = m_TransferFunctionModelUpdated;

            // The handler was copied into a local above, so an unsubscribe on another thread
            // between the check and the call cannot make it null.
            if (null != handler)
                handler(this, EventArgs.Empty);
        }
    }
}
