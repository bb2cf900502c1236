/*
 * Presents a tilt-head model's tilt correction as three editable angles plus a grid toggle and a
 * reset command. Pitch and roll are shown negated and yaw unchanged, and the same signs are
 * reversed when an edited angle is written back as a new pose. A property-change listener attached
 * to the model copies external pose changes into the angle fields, and grid visibility
 * notifications are forwarded as they come.
 */
using System;
using System.Windows.Input;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Presentation.Common;
using VelnoLin.Presentation.Common.Commands;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged;
using VelnoLin.Tools.Extensions.NotifyPropertyChanged.Contracts;
using VelnoLin.Tools.Types;
using Evvovik.Business.VolumeAdjustment;

namespace Evvovik.Presentation.VolumeAdjustment
{
  public class VolumeAdjustmentToolbarViewModel : ViewModelBase<TiltHeadModel>
  {
    private readonly INotifyPropertyChangedTalkThroughListener _talkThroughListener;

    private double _pitch;
    private double _roll;
    private double _yaw;
    private readonly ICommand er;
    private IOwsCategorizedConfiguration es;

    public VolumeAdjustmentToolbarViewModel(IOwsCategorizedConfiguration categorizedConfiguration)
    {
      _talkThroughListener = new NotifyPropertyChangedTalkThroughListener();
      CategorizedConfiguration = categorizedConfiguration;
      // The reset command is created once and always calls ResetTiltHeadCorrection.
      er = new OwsUICommand(ResetTiltHeadCorrection);
    }

    public bool? IsGridVisible
    {
      get => Model.IsGridVisible;
      // A null value from the binding is stored as false.
      set => Model.IsGridVisible = value.GetValueOrDefault();
    }

    public double SagittalAngle
    {
      get => _roll;
      // A new value is written back to the model through UpdateTiltProperty; the coronal and axial
      // setters follow the same pattern.
      set => CompareSetRaiseProperty(ref _roll, value, () => { }, UpdateTiltProperty, () => SagittalAngle);
    }

    public double CoronalAngle
    {
      get => _pitch;
      set => CompareSetRaiseProperty(ref _pitch, value, () => { }, UpdateTiltProperty, () => CoronalAngle);
    }

    public double AxialAngle
    {
      get => _yaw;
      set => CompareSetRaiseProperty(ref _yaw, value, () => { }, UpdateTiltProperty, () => AxialAngle);
    }

    public ICommand ResetCommand => er;

    public IOwsCategorizedConfiguration CategorizedConfiguration
    {
      get => es;
      internal set => es = value;
    }

    protected override void ModelChanged(TiltHeadModel oldModel, TiltHeadModel newModel)
    {
      base.ModelChanged(oldModel, newModel);
      if (newModel != null)
      {
        // Forwards the model's IsGridVisible notifications as this view model's own, so the
        // binding refreshes without a local field.
        _talkThroughListener.AttachPassThrough(newModel, i => i.IsGridVisible, this);
        _talkThroughListener.Attach<TiltHeadModel, Pose3D>(newModel, i => i.TiltCorrection, OnTiltCorrectionChanged);
        // Signs mirror UpdateTiltProperty: a model pitch of 5 shows CoronalAngle as -5, and
        // writing -5 back gives pitch 5 again.
        _pitch = -Model.TiltCorrection.Pitch;
        _roll = -Model.TiltCorrection.Roll;
        _yaw = Model.TiltCorrection.Yaw;
        // Raised after all three fields are set, so bindings read a consistent set of angles.
        RaisePropertyChanged("CoronalAngle");
        RaisePropertyChanged("SagittalAngle");
        RaisePropertyChanged("AxialAngle");
      }
    }

    private void OnTiltCorrectionChanged()
    {
      // Fields are set directly, not through the setters, so an external change is shown without
      // writing a pose back into the model.
      var tiltCorrection = Model.TiltCorrection;
      _pitch = -tiltCorrection.Pitch;
      _roll = -tiltCorrection.Roll;
      _yaw = tiltCorrection.Yaw;
      RaisePropertyChanged("CoronalAngle");
      RaisePropertyChanged("SagittalAngle");
      RaisePropertyChanged("AxialAngle");
    }

    private void UpdateTiltProperty()
    {
      // The constructor receives roll first, then pitch, then yaw, each with the sign flip
      // reversed.
      var tiltCorrection = new Pose3D(-_roll, -_pitch, _yaw);
      // When the edited pose equals the initial correction, IsAdjustmentInProgress is set true
      // around the assignment and cleared afterwards; any other pose is assigned without the flag.
      if (tiltCorrection.Equals(Model.InitialTiltCorrection))
      {
        Model.IsAdjustmentInProgress = true;
        Model.TiltCorrection = tiltCorrection;
        Model.IsAdjustmentInProgress = false;
      }
      else
      {
        Model.TiltCorrection = tiltCorrection;
      }
    }

    private void ResetTiltHeadCorrection()
    {
      var tiltHeadModel = Model;
      // With no model attached the command does nothing.
      if (tiltHeadModel == null)
      {
        return;
      }

      tiltHeadModel.Reset();
    }
  }
}
