/*
 * Holds the current media base model and announces each change twice: once through the
 * property-changed notification of the base class and once through a dedicated event.
 */
namespace Evvovik.Presentation.Diagnosis
{
  using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
  using VelnoLin.Business.Model.Contracts;
  using VelnoLin.Business.PatientManagement.Contracts;
  using VelnoLin.Fundamentals.Logging.Contracts;
  using VelnoLin.Tools.Types;
  using Evvovik.Diagnosis.Resources.Properties;
  using Evvovik.Presentation.Diagnosis.Contracts;
  using Evvovik.Sidexis.Business.Common.Contracts.Services;
  using System;

  public class DiagnosisModel : NotifyPropertyChangedBase, IDiagnosisModel
  {
    private IMediaBaseModel _currentMediaBaseModel;

    public event EventHandler CurrentMediaBaseModelChanged;

    public IMediaBaseModel CurrentMediaBaseModel
    {
      get => _currentMediaBaseModel;
      set
      {
        // Assigning the same reference again returns early, so no notification fires for a
        // repeated value; the interface-typed comparison is by reference.
        if (_currentMediaBaseModel == value)
        {
          return;
        }

        _currentMediaBaseModel = value;
        RaisePropertyChanged(nameof(CurrentMediaBaseModel));
        // The event fires after the property notification, and both see the new value already
        // stored.
        CurrentMediaBaseModelChanged?.Invoke(this, EventArgs.Empty);
      }
    }
  }
}
