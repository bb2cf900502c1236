using System;

namespace VelnoLin.Shell.Contracts.Settings
{
    public class SectionEventArgs : EventArgs
    {
        public SectionEventArgs(ISection section)
        {
            Section = section;
        }

        public ISection Section { get; }
    }
}
