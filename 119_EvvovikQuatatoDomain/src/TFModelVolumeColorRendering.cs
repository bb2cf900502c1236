/*
 * Builds the list of transfer-function elements for volume color rendering, in one of two ways
 * chosen by FunctionMode. In Custom mode, each pair of neighbouring control points in Points
 * becomes one linear color segment. Any other mode builds a preset: a bone opacity ramp and three
 * Gaussians placed relative to the normalized bone gray value, plus an optional soft-tissue
 * Gaussian. UpdateTransferFunctionList rebuilds the whole list, which lives in the base class.
 * UpdateOnSingleControlPointChanged patches only the one or two segments touching a moved point,
 * so it needs a list that FillWithCustomFunction has already built.
 */
using System.Collections.Generic;
using Evvovik.Quatato.Domain.TransferFunctions;
using Evvovik.Quatato.Utilities;

#nullable disable
namespace Evvovik.Quatato.Domain
{
  public sealed class TFModelVolumeColorRendering : TFModelVolumeColorBase
  {
    /// <summary>
    /// Supplies BoneGrayValue and MaxGrayValue, whose ratio places every bone element of the preset
    /// on the normalized input axis.
    /// </summary>
    private readonly VolumeDataProperties _volumeProperties;
    private TFModelVolumeColorRendering.Mode _functionMode;
    private bool _boneVisible;
    /// <summary>
    /// The bone and tooth center offsets are added to the normalized bone gray value, so they shift
    /// a Gaussian relative to bone rather than setting an absolute position.
    /// </summary>
    private double _hardBoneCenterOffset;
    private ArgbColor _hardBoneColor;
    private double _hardBoneRadius;
    private double _hardToothCenterOffset;
    private ArgbColor _hardToothColor;
    private double _hardToothRadius;
    /// <summary>
    /// Alpha values at the two ends of the bone ramp: LowerOpacity at the bone gray value and
    /// UpperOpacity at input 1.0.
    /// </summary>
    private byte _lowerOpacity;
    private double _softBoneCenterOffset;
    private ArgbColor _softBoneColor;
    private double _softBoneRadius;
    /// <summary>
    /// Unlike the bone offsets, this center is used as an absolute normalized position.
    /// </summary>
    private double _softTissueCenter;
    private ArgbColor _softTissueColor;
    private double _softTissueRadius;
    /// <summary>
    /// Overrides the alpha of SoftTissueColor when the soft-tissue Gaussian is built.
    /// </summary>
    private byte _softTissueTransparency;
    private bool _softTissueVisible;
    private double _relativeOpacityShift;
    private byte _upperOpacity;
    /// <summary>
    /// Read in list order by FillWithCustomFunction, with no sorting, so the PosX values must
    /// already be in the order the segments need.
    /// </summary>
    private readonly IList<TFControlPoint> _points;

    public TFModelVolumeColorRendering.Mode FunctionMode
    {
      get => this._functionMode;
      set => this._functionMode = value;
    }

    public bool BoneVisible
    {
      get => this._boneVisible;
      set => this._boneVisible = value;
    }

    public double HardBoneCenterOffset
    {
      get => this._hardBoneCenterOffset;
      set => this._hardBoneCenterOffset = value;
    }

    public ArgbColor HardBoneColor
    {
      get => this._hardBoneColor;
      set => this._hardBoneColor = value;
    }

    public double HardBoneRadius
    {
      get => this._hardBoneRadius;
      set => this._hardBoneRadius = value;
    }

    public double HardToothCenterOffset
    {
      get => this._hardToothCenterOffset;
      set => this._hardToothCenterOffset = value;
    }

    public ArgbColor HardToothColor
    {
      get => this._hardToothColor;
      set => this._hardToothColor = value;
    }

    public double HardToothRadius
    {
      get => this._hardToothRadius;
      set => this._hardToothRadius = value;
    }

    public byte LowerOpacity
    {
      get => this._lowerOpacity;
      set => this._lowerOpacity = value;
    }

    public double SoftBoneCenterOffset
    {
      get => this._softBoneCenterOffset;
      set => this._softBoneCenterOffset = value;
    }

    public ArgbColor SoftBoneColor
    {
      get => this._softBoneColor;
      set => this._softBoneColor = value;
    }

    public double SoftBoneRadius
    {
      get => this._softBoneRadius;
      set => this._softBoneRadius = value;
    }

    public double SoftTissueCenter
    {
      get => this._softTissueCenter;
      set => this._softTissueCenter = value;
    }

    public ArgbColor SoftTissueColor
    {
      get => this._softTissueColor;
      set => this._softTissueColor = value;
    }

    public double SoftTissueRadius
    {
      get => this._softTissueRadius;
      set => this._softTissueRadius = value;
    }

    public byte SoftTissueTransparency
    {
      get => this._softTissueTransparency;
      set => this._softTissueTransparency = value;
    }

    public bool SoftTissueVisible
    {
      get => this._softTissueVisible;
      set => this._softTissueVisible = value;
    }

    public double RelativeOpacityShift
    {
      get => this._relativeOpacityShift;
      set => this._relativeOpacityShift = value;
    }

    public byte UpperOpacity
    {
      get => this._upperOpacity;
      set => this._upperOpacity = value;
    }

    public IList<TFControlPoint> Points => this._points;

    /// <summary>
    /// Updates a segment in place instead of rebuilding the whole list. With four points (three
    /// segments), index 0 touches segment 0 only, index 3 touches segment 2 only, and index 1
    /// touches segments 0 and 1.
    /// </summary>
    public void UpdateOnSingleControlPointChanged(
      int controlPointIndex,
      TFControlPoint changedControlPoint)
    {
      Assertion.Assert(this.FunctionMode == TFModelVolumeColorRendering.Mode.Custom, "UpdateOnSingleControlPointChanged is only meant to be used for custom transfer functions!");
      // Relies on segment i starting at control point i, the layout FillWithCustomFunction builds;
      // the last control point starts no segment, so for it only the previous segment is updated.
      if (controlPointIndex < this.TransferFunctionLUTElements.Count)
      {
        TransferFuncElementColorLinear currentSegment = this.TransferFunctionLUTElements[controlPointIndex] as TransferFuncElementColorLinear;
        Assertion.Assert(currentSegment != null, "UpdateOnSingleControlPointChanged called on control point which is not of type TransferFuncElementColorLinear!");
        // Builds a new element rather than changing the old one. It keeps the old MaxInput and
        // EndColor, so the next control point's position and color stay as they were.
        this.TransferFunctionLUTElements[controlPointIndex] = new TransferFuncElementColorLinear(changedControlPoint.PosX, currentSegment.MaxInput)
        {
          StartColor = changedControlPoint.Color,
          EndColor = currentSegment.EndColor,
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0),
          AggregatorFunc = TransferFuncAggregators.AggregateLinear
        };
      }
      if (controlPointIndex > 0)
      {
        int previousIndex = controlPointIndex - 1;
        TransferFuncElementColorLinear previousSegment = this.TransferFunctionLUTElements[previousIndex] as TransferFuncElementColorLinear;
        Assertion.Assert(previousSegment != null, "UpdateOnSingleControlPointChanged called on control point which is not of type TransferFuncElementColorLinear!");
        // Keeps the previous segment's MinInput and StartColor and moves only its end to the
        // changed point, so both neighbouring segments still meet at the new PosX.
        this.TransferFunctionLUTElements[previousIndex] = new TransferFuncElementColorLinear(previousSegment.MinInput, changedControlPoint.PosX)
        {
          StartColor = previousSegment.StartColor,
          EndColor = changedControlPoint.Color,
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0),
          AggregatorFunc = TransferFuncAggregators.AggregateLinear
        };
      }
      // Raised once, after both affected segments have been replaced, so listeners never see a
      // half-updated pair.
      this.RaiseTransferFunctionModelUpdated();
    }

    /// <summary>
    /// Rebuilds from scratch on every call; Custom takes its segments from Points and any other
    /// mode uses the preset.
    /// </summary>
    protected override void UpdateTransferFunctionList()
    {
      if (this.FunctionMode == TFModelVolumeColorRendering.Mode.Custom)
        this.FillWithCustomFunction();
      else
        this.FillWithDefaultFunction();
    }

    private void FillWithCustomFunction()
    {
      this.TransferFunctionLUTElements.Clear();
      // Makes Count - 1 segments. With zero or one point the loop never runs and the list stays
      // empty.
      for (int index = 0; index < this.Points.Count - 1; ++index)
      {
        TFControlPoint startPoint = this.Points[index];
        TFControlPoint endPoint = this.Points[index + 1];
        this.TransferFunctionLUTElements.Add(new TransferFuncElementColorLinear(startPoint.PosX, endPoint.PosX)
        {
          StartColor = startPoint.Color,
          EndColor = endPoint.Color,
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0),
          AggregatorFunc = TransferFuncAggregators.AggregateLinear
        });
      }
    }

    private void FillWithDefaultFunction()
    {
      this.TransferFunctionLUTElements.Clear();
      // Both values are cast to double, so the division is not an integer division. For example,
      // BoneGrayValue 1500 and MaxGrayValue 3000 give 0.5, so the ramp covers 0.5 to 1.0 and a
      // SoftBoneCenterOffset of 0.1 centers that Gaussian at 0.6.
      double normalizedBoneGrayValue = (double) this._volumeProperties.BoneGrayValue / (double) this._volumeProperties.MaxGrayValue;
      if (this.BoneVisible)
      {
        // The ramp's RGB is black and only its alpha varies, so it sets bone opacity while the
        // Gaussians below supply the colors.
        TransferFuncElementColorLinear boneRamp = new TransferFuncElementColorLinear(normalizedBoneGrayValue, 1.0)
        {
          StartColor = new ArgbColor(this.LowerOpacity, (byte) 0, (byte) 0, (byte) 0),
          EndColor = new ArgbColor(this.UpperOpacity, (byte) 0, (byte) 0, (byte) 0),
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0)
        };
        // The three bone Gaussians share the MaxRgbDiscardSecondA aggregator, unlike the
        // soft-tissue Gaussian, which uses Max.
        TransferFuncElementColorGauss softBoneGauss = new TransferFuncElementColorGauss(normalizedBoneGrayValue + this.SoftBoneCenterOffset, this.SoftBoneRadius)
        {
          CenterColor = this.SoftBoneColor,
          AggregatorFunc = TransferFuncAggregators.MaxRgbDiscardSecondA,
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0)
        };
        TransferFuncElementColorGauss hardBoneGauss = new TransferFuncElementColorGauss(normalizedBoneGrayValue + this.HardBoneCenterOffset, this.HardBoneRadius)
        {
          CenterColor = this.HardBoneColor,
          AggregatorFunc = TransferFuncAggregators.MaxRgbDiscardSecondA,
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0)
        };
        TransferFuncElementColorGauss hardToothGauss = new TransferFuncElementColorGauss(normalizedBoneGrayValue + this.HardToothCenterOffset, this.HardToothRadius)
        {
          CenterColor = this.HardToothColor,
          AggregatorFunc = TransferFuncAggregators.MaxRgbDiscardSecondA,
          OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0)
        };
        this.TransferFunctionLUTElements.Add(boneRamp);
        this.TransferFunctionLUTElements.Add(softBoneGauss);
        this.TransferFunctionLUTElements.Add(hardBoneGauss);
        this.TransferFunctionLUTElements.Add(hardToothGauss);
      }
      // Soft tissue is added whether or not bone is visible; with both flags off the list ends up
      // empty.
      if (!this.SoftTissueVisible)
        return;
      // The with expression makes a changed copy, so the SoftTissueColor property itself keeps its
      // own alpha.
      ArgbColor softTissueColor = this.SoftTissueColor with
      {
        A = this.SoftTissueTransparency
      };
      TransferFuncElementColorGauss softTissueGauss = new TransferFuncElementColorGauss(this.SoftTissueCenter, this.SoftTissueRadius);
      softTissueGauss.CenterColor = softTissueColor;
      softTissueGauss.OutOfRangeValue = new ArgbColor((byte) 0, (byte) 0, (byte) 0, (byte) 0);
      softTissueGauss.AggregatorFunc = TransferFuncAggregators.Max;
      this.TransferFunctionLUTElements.Add(softTissueGauss);
    }

    /// <summary>
    /// UpdateTransferFunctionList tests only for Custom, so Preset1, or any other value, selects
    /// the default function.
    /// </summary>
    public enum Mode
    {
      Preset1,
      Custom,
    }
  }
}
