/*
 * Turns progress start, change and end events from the event aggregator into a list of live
 * progress models that a view can read. The event handlers run on the publishing thread and only
 * enqueue a message. One low-priority background thread drains the queue in arrival order and
 * applies each message to the shared list under a lock. It raises a CurrentProgresses change
 * notification whenever the queue is empty after a message. Readers take a snapshot through
 * GetCurrentProgressesCopy instead of touching the list directly.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using VelnoLin.Shell.Contracts.Layout;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Progress.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.ProgressMessages;
using Evvovik.Sidexis.Business.Common.ProgressMessages;

namespace Evvovik.Sidexis.Presentation.Common.ProgressMessages
{
  public class ProgressMessagesModel : IProgressMessagesModel, INotifyPropertyChanged
  {
    private readonly ILayoutManager _layoutmanager;
    private readonly IList<IProgressModel> _progresses;
    /// <summary>
    /// Hands messages from publisher threads to the worker thread; created without a capacity, so
    /// Add never waits for the worker.
    /// </summary>
    private readonly BlockingCollection<ProgressMessageData> _progressMessages;
    private readonly IOwsEventAggregator _eventAggregator;
    private Thread _thread;

    public ProgressMessagesModel(ILayoutManager layoutManager, IOwsEventAggregator eventAggregator)
    {
      _progressMessages = new BlockingCollection<ProgressMessageData>();
      _layoutmanager = layoutManager;
      this._eventAggregator = eventAggregator;
      _progresses = new List<IProgressModel>();
      // Marked as background so it does not keep the process alive; started before subscribing, so
      // it simply waits for the first message.
      this._thread = new Thread(new ThreadStart(this.TriggerProgressMessagesProcessing))
      {
        Priority = ThreadPriority.Lowest,
        IsBackground = true,
        Name = "ProgressReporter"
      };
      this._thread.Start();
      this.SubscribeToEvents();
    }

    public event PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propName)
    {
      // Copies the handler to a local so an unsubscribe between the null check and the call cannot
      // leave a null delegate.
      PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
      if (propertyChanged == null)
        return;
      propertyChanged(this, new PropertyChangedEventArgs(propName));
    }

    /// <summary>
    /// Copies under the lock so callers can enumerate the result while the worker thread keeps
    /// changing the list.
    /// </summary>
    public IList<IProgressModel> GetCurrentProgressesCopy()
    {
      lock (this._progresses)
        return this._progresses.ToList<IProgressModel>();
    }

    private void SubscribeToEvents()
    {
      // PublisherThread delivery runs the handlers on whatever thread publishes, which is why they
      // only enqueue and do no list work.
      this._eventAggregator.GetEvent<ProgressStartEvent>().Subscribe(new System.Action<IProgressToken>(this.OnProgressStart), OwsThreadOption.PublisherThread, true);
      this._eventAggregator.GetEvent<ProgressEvent>().Subscribe(new System.Action<IProgressToken>(this.OnProgress), OwsThreadOption.PublisherThread, true);
      this._eventAggregator.GetEvent<ProgressEndEvent>().Subscribe(new System.Action<IProgressToken>(this.OnProgressEnd), OwsThreadOption.PublisherThread, true);
    }

    private void OnProgressStart(IProgressToken progress)
    {
      if (progress == null)
        return;
      lock (this._progressMessages)
        this._progressMessages.Add(new ProgressMessageData(progress, ProgressMessageType.ProgressStart));
    }

    private void OnProgressEnd(IProgressToken progress)
    {
      if (progress == null)
        return;
      lock (this._progressMessages)
        this._progressMessages.Add(new ProgressMessageData(progress, ProgressMessageType.ProgressEnd));
    }

    private void OnProgress(IProgressToken progress)
    {
      if (progress == null)
        return;
      lock (this._progressMessages)
        this._progressMessages.Add(new ProgressMessageData(progress, ProgressMessageType.ProgressChanged));
    }

    /// <summary>
    /// Monitor locks are reentrant, so the case blocks below can call this while already holding
    /// the same lock.
    /// </summary>
    private IProgressModel GetExistingProgress(Guid id)
    {
      lock (this._progresses)
        return this._progresses.FirstOrDefault<IProgressModel>(currentProgress => id == currentProgress.Id);
    }

    private void TriggerProgressMessagesProcessing()
    {
      // Blocks while the queue is empty; nothing here ends adding, so the loop waits for new
      // messages for the thread's whole life.
      foreach (ProgressMessageData progressMessage in this._progressMessages.GetConsumingEnumerable())
      {
        this.ProcessProgressMessages(progressMessage);
        // Batches notifications: if three messages are queued together, the counts after each are
        // 2, 1 and 0, so only one change is raised.
        if (this._progressMessages.Count < 1)
          this.RaisePropertyChanged("CurrentProgresses");
      }
    }

    private void ProcessProgressMessages(ProgressMessageData progressMessage)
    {
      switch (progressMessage.MessageType)
      {
        case ProgressMessageType.ProgressStart:
          lock (this._progresses)
          {
            // A repeated start for an Id already in the list is ignored.
            if (this.GetExistingProgress(progressMessage.Progress.Id) == null)
              this._progresses.Add(new ProgressModel(progressMessage.Progress));
            return;
          }
        case ProgressMessageType.ProgressEnd:
          lock (this._progresses)
          {
            IProgressModel existingProgress = this.GetExistingProgress(progressMessage.Progress.Id);
            // An end for an Id not in the list is dropped silently.
            if (existingProgress == null)
              return;
            this._progresses.Remove(existingProgress);
            return;
          }
        case ProgressMessageType.ProgressChanged:
          lock (this._progresses)
          {
            IProgressModel existingProgress = this.GetExistingProgress(progressMessage.Progress.Id);
            // A change that arrives before its start, or after a missed start, still adds the
            // progress.
            if (existingProgress == null)
            {
              this._progresses.Add(new ProgressModel(progressMessage.Progress));
            }
            else
            {
              // Copies only the value and the two descriptions; everything else keeps the state it
              // had when the model was created.
              existingProgress.ProgressValue = progressMessage.Progress.ProgressValue;
              existingProgress.Description = progressMessage.Progress.Description;
              existingProgress.LongDescription = progressMessage.Progress.LongDescription;
            }
            break;
          }
      }
    }
  }
}
