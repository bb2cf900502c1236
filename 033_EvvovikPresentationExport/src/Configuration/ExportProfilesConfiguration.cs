/*
 * Keeps the output profiles in an observable collection that is created once in the constructor
 * and exposed without a setter. Bound views therefore see items being added and removed, while the
 * collection instance itself never changes. The type key and notification flag satisfy the
 * versionable configuration contract.
 */
using System.Collections.ObjectModel;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Presentation.Export.Configuration
{
    public class ExportProfilesConfiguration : IVersionableSidexisConfiguration
    {
        private readonly ObservableCollection<OutputProfile> _outputProfiles;

        public ExportProfilesConfiguration()
        {
            _outputProfiles = new ObservableCollection<OutputProfile>();
        }

        public ObservableCollection<OutputProfile> OutputProfiles
        {
            get
            {
                return _outputProfiles;
            }
        }

        // these members are required by IVersionableConfiguration
        public string TypeIdentifier { get { return "ExportProfilesConfiguration"; } }
        public bool IsRelevantForNotification { get { return false; } }
    }
}
