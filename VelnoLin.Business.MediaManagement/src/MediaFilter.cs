using System;

namespace VelnoLin.Business.MediaManagement
{
    /// <summary>
    /// The application-wide media list filter: whether deleted media are listed. Changing it tells
    /// every subscriber, which then rebuilds its list.
    /// </summary>
    public static class MediaFilter
    {
        private static readonly object Sync = new object();
        private static bool _showDeletedData;

        /// <summary>
        /// Raised with the new value after <see cref="ShowDeletedData"/> changed.
        /// </summary>
        public static event Action<bool> ShowDeletedDataChanged;

        public static bool ShowDeletedData
        {
            get
            {
                lock (Sync)
                {
                    return _showDeletedData;
                }
            }
            set
            {
                lock (Sync)
                {
                    if (_showDeletedData == value)
                    {
                        return;
                    }

                    _showDeletedData = value;
                }

                ShowDeletedDataChanged?.Invoke(value);
            }
        }
    }
}
