using System.Collections.Generic;
using System.Collections.ObjectModel;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Business.MediaManagement.Processing;
using Evvovik.Sidexis.Presentation.Common.Histogram;

namespace Evvovik.TransferFunctionEditor.Utility
{
    public abstract class TransferFunctionUtility
    {
        /// <summary>
        /// Generate a copy of the given <see cref="ITransferFunctionModel"/> with all <see cref="IControlPointModel"/> "positions" adjusted by negative <see cref="Evvovik.TransferFunctionEditor.ViewModel.TransferCurveViewModel.CurrentCursorOffset"/>, negating effects caused by opening a loaded preset with live changing cursor.
        /// </summary>
        /// <param name="inputTransferFunction"></param>
        public static ITransferFunctionModel RemoveOffsetFromTransferFunction(ITransferFunctionModel inputTransferFunction)
        {
            List<IControlPointModel> outputControlPointList = new List<IControlPointModel>();
            foreach (IControlPointModel item in inputTransferFunction.ControlPoints)
            {
                // The offset is folded into the stored value and the new point gets offset 0. This
                // is the inverse of AddOffsetToTransferFunction when the value is unchanged and
                // the offset is negated.
                outputControlPointList.Add(new ControlPointModel((item.Value + item.CurrentValueOffset), item.Color, 0));
            }
            // Returns a new model with the same Id and title. The input model's points are not
            // modified.
            TransferFunctionModel outputTransferFunction = new TransferFunctionModel(inputTransferFunction.Title, outputControlPointList) {Id = inputTransferFunction.Id};
            return outputTransferFunction;
        }

        /// <summary>
        /// Generate a copy of the given <see cref="ITransferFunctionModel"/> with all <see cref="IControlPointModel"/> "positions" adjusted by <paramref name="offsetToApply"/>, simulating effects caused by opening a preset with a live changing cursor.
        /// </summary>
        public static ITransferFunctionModel AddOffsetToTransferFunction(ITransferFunctionModel inputTransferFunction, double offsetToApply)
        {
            List<IControlPointModel> outputControlPointList = new List<IControlPointModel>();
            foreach (IControlPointModel item in inputTransferFunction.ControlPoints)
            {
                // The value is kept as is and the offset is stored separately on each new point.
                // Existing offsets on the input points are replaced, not summed.
                outputControlPointList.Add(new ControlPointModel((item.Value), item.Color, offsetToApply));
            }
            TransferFunctionModel outputTransferFunction = new TransferFunctionModel(inputTransferFunction.Title, outputControlPointList) {Id = inputTransferFunction.Id};
            return outputTransferFunction;
        }

        /// <summary>
        /// Builds histogram entries with positions normalised to [0, 1). Bin i maps to i /
        /// binCount, so the last bin sits just below 1.
        /// </summary>
        public static ObservableCollection<HistogramEntry> CreateHistogram(IVolumeModel volumeModel)
        {
            // The argument 1 is passed through to the volume model unchanged. An empty result
            // yields an empty collection.
            uint[] histogram = volumeModel.CreateHistogram(1);
            ObservableCollection<HistogramEntry> resultEntries = new ObservableCollection<HistogramEntry>();
            // Bin count is used as the divisor. With 4 bins, the positions are 0, 0.25, 0.5 and
            // 0.75.
            double maxValue = histogram.Length;

            for (int i = 0; i < histogram.Length; i++)
                resultEntries.Add(new HistogramEntry(i / maxValue, histogram[i]));

            return resultEntries;
        }
    }
}
