/*
 * Describes an odontogram source: a settable enable flag and get-only observable collections of
 * anatomic regions, mixed and permanent region sets and selected regions, whose change
 * notifications let observers follow additions and removals.
 */
using System.Collections.ObjectModel;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Fundamentals.UI.Controls.Odontogram.Model;

namespace Evvovik.Exposure.Client
{
    interface IOdontogramSupporter
    {
        bool IsOdontogramEnabled { get; set; }
        ObservableCollection<IAnatomicRegion> AnatomicRegions { get; }
        ObservableCollection<OdontogramAnatomicRegion> MixedDentionRegions { get; }
        ObservableCollection<OdontogramAnatomicRegion> PermanentDentionRegion { get; }
        ObservableCollection<OdontogramAnatomicRegion> SelectedRegions { get; }
    }
}
