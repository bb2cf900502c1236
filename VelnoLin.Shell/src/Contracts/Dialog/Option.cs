using System;

namespace VelnoLin.Shell.Contracts.Dialog
{
    /// <summary>
    /// One choice of a shell dialog: its text and icon.
    /// </summary>
    public class Option
    {
        public Option(string description, Uri iconUri = null)
        {
            Description = description;
            IconUri = iconUri;
        }

        public string Description { get; }

        public Uri IconUri { get; }

        public override string ToString()
        {
            return Description;
        }
    }
}
