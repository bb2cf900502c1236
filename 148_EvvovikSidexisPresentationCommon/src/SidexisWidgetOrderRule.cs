/*
 * Orders widget views first by their view model's presentation size and then by a numeric hint
 * looked up by widget id. The constructor seeds hints for a fixed set of widget ids. AddOrderHint
 * moves a requested hint upward until it is free, so no two ids share a value and ties within the
 * same size cannot come from equal hints. GetOrderHints exposes the stored id and value pairs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Shell.Widgets.Contracts;
using Evvovik.Sidexis.Presentation.Common.Contracts;

using OrderHintsDict = System.Collections.Generic.Dictionary<string, int>;
using RemovedHintsDict = System.Collections.Generic.Dictionary<int, int>;
using Evvovik.Sidexis.Business.Common.Contracts.Widgets;

namespace Evvovik.Sidexis.Presentation.Common
{
    public class SidexisWidgetOrderRule : ISidexisWidgetOrderRule
    {
        /// <summary>
        /// Maps widget id to its order hint; the values stay distinct because AddOrderHint is the
        /// only writer.
        /// </summary>
        private readonly OrderHintsDict _widgetOrders;

        public SidexisWidgetOrderRule()
        {
            _widgetOrders = new OrderHintsDict();

            AddOrderHint(SidexisWidgetIds.RotateAndMirror, 250);
            AddOrderHint(SidexisWidgetIds.ChangeMediaFrameType, 300);
            AddOrderHint(SidexisWidgetIds.TogglePositionGuide, 400);

            AddOrderHint(SidexisWidgetIds.OpenTransferFunctionEditor, 500);
            AddOrderHint(SidexisWidgetIds.OpenSTLEditor, 510);
            AddOrderHint(SidexisWidgetIds.OpenPanoramaRegionEditor, 600);
            AddOrderHint(SidexisWidgetIds.OpenGrayscaleEditor, 610);

            AddOrderHint(SidexisWidgetIds.TokenWriter, 700);
            AddOrderHint(SidexisWidgetIds.SingleImagePrint, 800);
            AddOrderHint(SidexisWidgetIds.MultipleImagePrint, 900);

            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_BrightnessContrastAdjustment, 1000);
            AddOrderHint(OwsWidgetIds.ResetBrightnessContrast, 1100);

            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_DensityMeasurement, 1200);
            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_Clipping3D, 1300);
            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_AngleMeasurement, 1400);
            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_DistanceMeasurement, 1500);
            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_FreeLineDrawing, 1600);
            AddOrderHint(OwsWidgetIds.MediaFrameInteraction_ReferenceMeasurement, 1700);

            AddOrderHint(SidexisWidgetIds.ViewFilter_AddOptimizeContrast, 1800);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddSharpen, 1900);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddLowpass, 2000);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddRelief, 2100);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddNoiseReduction, 2200);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddInversion, 2220);
            AddOrderHint(SidexisWidgetIds.ViewFilter_AddPseudoColor, 2240);
            AddOrderHint(SidexisWidgetIds.ViewFilter_Reset, 2300);
        }

        public IOrderedEnumerable<IWidgetView> OrderWidgets(IEnumerable<IWidgetView> widgets)
        {
            // Presentation size is the primary key, so a hint only decides order among widgets of
            // equal size.
            return widgets.OrderBy(vm => vm.ViewModel.PresentationSize).ThenBy(GetOrderOfWidget);
        }

        private int GetOrderById(string id)
        {
            if (_widgetOrders.ContainsKey(id))
                return _widgetOrders[id];
            // Unknown ids get int.MaxValue and sort after every hinted widget; LINQ ordering is
            // stable, so unhinted widgets keep their input order.
            return int.MaxValue;
        }

        public IEnumerable<Tuple<string, int>> GetOrderHints()
        {
            // The projection is lazy and reads the dictionary when enumerated, so it includes
            // hints added before enumeration starts.
            return _widgetOrders.Select(keyValuePair => Tuple.Create(keyValuePair.Key, keyValuePair.Value));
        }

        public int AddOrderHint(string id, int orderHint)
        {
            int hintGroup = orderHint;

            // The existing hint values become the keys of a lookup; this cannot throw on
            // duplicates because stored hints are unique.
            RemovedHintsDict removedHints = _widgetOrders.Values.ToDictionary(key => key);
            // Example: if 250 and 251 are taken, a request for 250 is stored as 252 and 252 is
            // returned.
            while (removedHints.ContainsKey(hintGroup))
            {
                hintGroup += 1;
            }
            // Dictionary.Add throws if the id already has a hint, so each id can be registered
            // only once.
            _widgetOrders.Add(id, hintGroup);

            return hintGroup;
        }

        private int GetOrderOfWidget(IWidgetView vm)
        {
            // The hint lookup uses the view model's Id.
            return GetOrderById(vm.ViewModel.Id);
        }
    }
}
