/*
 * Tracks whether a patient was modified: callers pass each old and new value to SetProperty, which
 * sets a sticky dirty flag when they differ; IsModified reads the flag, and nothing resets it.
 */
using System;

namespace Evvovik.Sidexis.SlidaCore.Util
{
    public class PatientModifyChecker
    {
        private bool _isDirty;

        public PatientModifyChecker()
        {
            _isDirty = false;
        }

        public void SetProperty(object oldValue, object newValue)
        {
            if (ValuesDidChange(oldValue, newValue))
            {
                SetIsModified();
            }
        }

        public bool ValuesDidChange(object oldValue, object newValue)
        {
            if (oldValue == null)
            {
                if (newValue == null)
                {
                    return false;
                }

                return true;
            }

            if (newValue == null)
            {
                return true;
            }

            // Both values are non-null here, so the old value's Equals decides; null against
            // non-null already counted as a change.
            return !oldValue.Equals(newValue);
        }

        public void SetIsModified()
        {
            _isDirty = true;
        }

        public bool IsModified()
        {
            return _isDirty;
        }
    }
}
