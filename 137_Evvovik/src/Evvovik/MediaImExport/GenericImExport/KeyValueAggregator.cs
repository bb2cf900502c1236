/*
 * Collects named byte arrays into ExportFiles under a common prefix and reports a running item
 * count to a progress sequence.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace Evvovik.MediaImExport.GenericImExport
{
    internal class KeyValueAggregator
    {
        private readonly IProgressSequence _progress;
        private int _progressCounter;

        public KeyValueAggregator(IProgressSequence progress)
        {
            _progress = progress;
            _progressCounter = 0;
            ExportFiles = new Dictionary<string, byte[]>();
        }

        public Dictionary<string, byte[]> ExportFiles { get; }

        public void AddEntries<T>(string prefix, IEnumerable<T> enumerable, Func<T, string> name, Func<T, byte[]> processor)
        {
            foreach (var item in enumerable)
            {
                var bytes = processor(item);
                if (bytes != null)
                {
                    // Dictionary.Add throws if two items produce the same prefixed name.
                    ExportFiles.Add(prefix + name(item), bytes);
                }

                // The counter grows for skipped items too and keeps counting across calls, so
                // progress covers every item seen.
                _progressCounter++;
                _progress.PublishProgress(_progressCounter);
            }
        }
    }
}
