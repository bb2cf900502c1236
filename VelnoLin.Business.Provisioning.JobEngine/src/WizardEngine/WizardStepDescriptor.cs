using System;

namespace VelnoLin.Business.Provisioning.WizardEngine
{
    /// <summary>
    /// Names one wizard page by its key. <see cref="Initial"/> stands for "no page yet": it is the
    /// source step when the wizard enters its first page.
    /// </summary>
    public class WizardStepDescriptor : IEquatable<WizardStepDescriptor>
    {
        public static readonly WizardStepDescriptor Initial = new WizardStepDescriptor("<Initial>");

        public WizardStepDescriptor(string key)
        {
            if (string.IsNullOrEmpty(key))
            {
                throw new ArgumentException("A wizard step needs a key.", nameof(key));
            }

            Key = key;
        }

        public string Key { get; }

        public bool Equals(WizardStepDescriptor other)
        {
            return other != null && string.Equals(Key, other.Key, StringComparison.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as WizardStepDescriptor);
        }

        public override int GetHashCode()
        {
            return Key.GetHashCode();
        }

        public override string ToString()
        {
            return Key;
        }
    }
}
