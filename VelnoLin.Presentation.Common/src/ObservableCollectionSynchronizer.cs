using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace VelnoLin.Presentation.Common
{
    /// <summary>
    /// Keeps <see cref="ObservableCollection"/> (view models) in step with a list of sources
    /// (models). <see cref="Synchronize"/> makes the collection hold one view model per source in
    /// the order of the sources: view models of sources still present are kept and moved, new
    /// sources get a view model from the construct function, and view models of sources that are
    /// gone are removed (and disposed when disposable). A source whose view model cannot be made is
    /// passed with the exception to the exception handler and left out.
    /// </summary>
    public class ObservableCollectionSynchronizer<TSource, TTarget>
    {
        private readonly Func<TSource, TTarget> _construct;
        private readonly Action<TSource, Exception> _onConstructException;
        private readonly List<KeyValuePair<TSource, TTarget>> _pairs = new List<KeyValuePair<TSource, TTarget>>();

        public ObservableCollectionSynchronizer(Func<TSource, TTarget> construct, Action<TSource, Exception> onConstructException)
        {
            _construct = construct ?? throw new ArgumentNullException(nameof(construct));
            _onConstructException = onConstructException;
        }

        public ObservableCollection<TTarget> ObservableCollection { get; } = new ObservableCollection<TTarget>();

        public void Synchronize(IEnumerable<TSource> sources)
        {
            var sourceList = sources?.ToList() ?? new List<TSource>();
            var comparer = EqualityComparer<TSource>.Default;

            // Drop the view models whose source is gone.
            var kept = new List<KeyValuePair<TSource, TTarget>>();
            foreach (var pair in _pairs)
            {
                if (sourceList.Any(source => comparer.Equals(source, pair.Key)))
                {
                    kept.Add(pair);
                }
                else
                {
                    ObservableCollection.Remove(pair.Value);
                    (pair.Value as IDisposable)?.Dispose();
                }
            }

            _pairs.Clear();
            var targetIndex = 0;
            foreach (var source in sourceList)
            {
                var existingIndex = kept.FindIndex(pair => comparer.Equals(pair.Key, source));
                TTarget target;
                if (existingIndex >= 0)
                {
                    target = kept[existingIndex].Value;
                    kept.RemoveAt(existingIndex);
                    var currentIndex = ObservableCollection.IndexOf(target);
                    if (currentIndex != targetIndex)
                    {
                        ObservableCollection.Move(currentIndex, targetIndex);
                    }
                }
                else
                {
                    try
                    {
                        target = _construct(source);
                    }
                    catch (Exception exception)
                    {
                        if (_onConstructException == null)
                        {
                            throw;
                        }

                        _onConstructException(source, exception);
                        continue;
                    }

                    ObservableCollection.Insert(targetIndex, target);
                }

                _pairs.Add(new KeyValuePair<TSource, TTarget>(source, target));
                targetIndex++;
            }

            // View models left over (a source now listed fewer times than before) go.
            foreach (var pair in kept)
            {
                ObservableCollection.Remove(pair.Value);
                (pair.Value as IDisposable)?.Dispose();
            }
        }
    }
}
