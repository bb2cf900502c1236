/*
 * Helpers that line up a collection with a source list through a caller-given match.
 * SynchronizeWith splits items into those to remove, create and update, and OrderByExample
 * reorders an observable collection to follow a list's order.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.SettingsExplorer.Client
{
    public static class Extensions
    {
        public static void SynchronizeWith<T1, T2>(this IReadOnlyCollection<T1> settingsCollection, IReadOnlyCollection<T2> source, Func<T1, T2, bool> match, out IReadOnlyCollection<T1> toRemove, out IReadOnlyCollection<T2> toCreate, out IReadOnlyCollection<T1> toUpdate)
        {
            toRemove = settingsCollection.Where(settingFromCollection => !source.Any(settingFromSource => match(settingFromCollection, settingFromSource))).ToList();
            toCreate = source.Where(settingFromSource => !settingsCollection.Any(settingFromCollection => match(settingFromCollection, settingFromSource))).ToList();
            // Each item is checked against every source item, so cost grows with both counts;
            // toRemove and toUpdate together hold every collection item.
            toUpdate = settingsCollection.Where(settingFromCollection => source.Any(settingFromSource => match(settingFromCollection, settingFromSource))).ToList();
        }

        public static void OrderByExample<T1, T2>(this System.Collections.ObjectModel.ObservableCollection<T1> observableCollection, IReadOnlyList<T2> example, Func<T1, T2, bool> match)
        {
            var target = 0;
            for (var i = 0; i < example.Count; i++)
            {
                // This throws if several items match one entry; unmatched entries leave target
                // unchanged, so [A,B,C] ordered by [C,X,A] becomes [C,A,B].
                var setting = observableCollection.SingleOrDefault(candidate => match(candidate, example[i]));

                if (setting != null)
                {
                    var oldIndex = observableCollection.IndexOf(setting);
                    // Moving to the next target keeps positions before it in example order; items matching no
                    // entry end up after them.
                    observableCollection.Move(oldIndex, target++);
                }
            }
        }
    }
}
