/*
 * Declares the diagnosis model contract: a settable current media base model plus an event raised
 * when it changes.
 */
#region Using Directives

using System;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;

#endregion

namespace Evvovik.Presentation.Diagnosis.Contracts;

public interface IDiagnosisModel
{
  event EventHandler CurrentMediaBaseModelChanged;

  IMediaBaseModel CurrentMediaBaseModel { get; set; }
}
