/*
 * Keeps workspace models under caller-chosen keys and runs a per-workspace callback whenever a
 * stored workspace reports a change to its Media property. Set replaces whatever was under the key
 * and records the workspace with its callback in a second dictionary keyed by the workspace
 * instance. It also subscribes a weak PropertyChanged handler, and the shared handler looks up the
 * sender in that dictionary to find the callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Tools.Weak;

namespace Evvovik.Business.MediaWorkspaceNavigation
{
  public class CallbackWorkspaceDictionary<TKey> : IEnumerable<KeyValuePair<TKey, IMediaWorkspaceModel>>
  {
    #region Fields
    private readonly IDictionary<TKey, IMediaWorkspaceModel> _workspaces;
    /// <summary>
    /// Keyed by workspace instance rather than TKey, so the handler can resolve a registration from
    /// the event sender alone; one workspace holds at most one callback.
    /// </summary>
    private readonly IDictionary<object, Tuple<IMediaWorkspaceModel, MediaCollectionChangedEventHandler>> _callbacks;
    #endregion

    #region Construction
    public CallbackWorkspaceDictionary()
    {
      _workspaces = new Dictionary<TKey, IMediaWorkspaceModel>();
      _callbacks = new Dictionary<object, Tuple<IMediaWorkspaceModel, MediaCollectionChangedEventHandler>>();
    }
    #endregion

    #region Public Properties
    public IMediaWorkspaceModel this[TKey key]
    {
      get { return _workspaces[key]; }
    }
    #endregion

    #region Public Methods
    public void Set(TKey key, IMediaWorkspaceModel value, MediaCollectionChangedEventHandler callback)
    {
      // Clearing the key first drops the callback entry of any workspace previously stored there.
      Remove(key);
      _workspaces[key] = value;
      _callbacks[value] = new Tuple<IMediaWorkspaceModel, MediaCollectionChangedEventHandler>(value, callback);
      value.PropertyChanged += new PropertyChangedEventHandler(OwsWeakEventHandler<CallbackWorkspaceDictionary<TKey>, PropertyChangedEventArgs>.Create(MediaCollectionChangedCallback, wh => value.PropertyChanged -= new PropertyChangedEventHandler(wh.Handler)).Handler);
    }

    public void Remove(TKey key)
    {
      if (this._workspaces.ContainsKey(key))
      {
        this._workspaces[key].PropertyChanged -= new PropertyChangedEventHandler(OwsWeakEventHandler<CallbackWorkspaceDictionary<TKey>, PropertyChangedEventArgs>.Create(MediaCollectionChangedCallback).Handler);
        // Runs before the key leaves _workspaces, since the workspace instance read from it is the
        // callback key.
        this._callbacks.Remove(_workspaces[key]);
      }

      this._workspaces.Remove(key);
    }

    public bool ContainsKey(TKey key)
    {
      return this._workspaces.ContainsKey(key);
    }

    public IEnumerator<KeyValuePair<TKey, IMediaWorkspaceModel>> GetEnumerator()
    {
      return _workspaces.GetEnumerator();
    }

    #endregion

    #region IEnumerable Members

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
      return this.GetEnumerator();
    }
    #endregion

    #region Event Handling

    /// <summary>
    /// Delegate called when the media collection of a workspace changes.
    /// </summary>
    public delegate void MediaCollectionChangedEventHandler(IMediaWorkspaceModel sender, PropertyChangedEventArgs args);

    private void MediaCollectionChangedCallback(object sender, PropertyChangedEventArgs e)
    {
      // Only Media triggers a callback; a null PropertyName compares unequal and is ignored.
      if (string.Equals(e.PropertyName, @"Media"))
      {
        // The sender must be the exact instance registered in Set, otherwise the indexer throws
        // KeyNotFoundException.
        var registration = this._callbacks[sender];
        registration.Item2(registration.Item1, e);
      }
    }
    #endregion
  }
}
