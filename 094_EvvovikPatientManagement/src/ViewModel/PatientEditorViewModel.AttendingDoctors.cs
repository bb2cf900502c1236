/*
 * Keeps the editor's attending-doctor list in step with the doctors the user manager returns now,
 * matching them by Guid. Known items get fresh names and are enabled. Items whose Guid is no
 * longer returned are disabled but kept. New doctors are wrapped and added, then the list is
 * sorted by last name.
 */
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Contracts;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Shell.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.UI.Controls;
using VelnoLin.Tools.UI.Controls.Events;
using VelnoLin.Tools.UI.EventMessages;
using VelnoLin.Tools.UI.ViewModels;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Evvovik.PatientManagement.ViewModel
{
  /// <summary>
  /// ViewModel für den PatientEditor.
  /// </summary>
  public partial class PatientEditorViewModel : INotifyDataErrorInfo,
                                                INotifyPropertyChanged,
                                                IDisposable
  {
    /// <summary>
    /// Lädt alle behandelnden Ärzte asynchron und aktualisiert die Liste.
    /// </summary>
    private async Task GetAttendingDoctorsAsync()
    {
      // ToArray builds the result once, since it is searched by Guid several times below.
      var doctors = (await _userManager.GetAttendingDoctorsAsync(CancellationToken.None)
        .ConfigureAwait(false)).ToArray();

      var newItems = _doctors.Where(predicate: item => doctors.Any(predicate: doctor => doctor.Guid == item.Guid))
        .Select(selector: item =>
        {
          var newModel = doctors.FirstOrDefault(predicate: idoc => idoc.Guid == item.Guid);

          if (newModel is null) return item;

          item.FirstName = newModel.FirstName;
          item.LastName = newModel.LastName;

          return item;
        })
        .ToArray();

      newItems.ForEach(action: item => item.IsEnabled = true);

      // This runs after the enable step, so it only switches off enabled items that are missing
      // from the fetched set.
      _doctors.Where(predicate: item => item.IsEnabled)
        .ForEach(action: item => item.IsEnabled = doctors.Any(predicate: doctor => doctor.Guid == item.Guid));

      // Only Guids not yet in the list are added, and each is wrapped with a delegate that asks
      // the user manager for its edit model.
      var add = doctors.Where(predicate: model => _doctors.Any(predicate: item => item.Guid == model.Guid) is false)
        .Select(selector: model => DoctorCollectionItemViewModel.Set(model, () => _userManager.GetEditModel(model)))
        .ToArray();

      _doctors.AddRange(range: add);

      // The order uses the current culture, so it can differ between UI languages.
      _doctors.Sort((left, right) => string.Compare(left.LastName, right.LastName, StringComparison.CurrentCulture));
    }
  }
}
