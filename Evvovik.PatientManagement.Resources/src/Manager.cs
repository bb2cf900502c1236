using System.Resources;

namespace Evvovik.PatientManagement.Resources
{
    /// <summary>
    /// The shared resource manager over the patient management strings (the set the generated
    /// Properties.Resources class reads), for lookups by key.
    /// </summary>
    public static class Manager
    {
        public static ResourceManager Instance => Properties.Resources.ResourceManager;
    }
}
