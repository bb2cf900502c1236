/*
 * Converts between stored transfer-function presets and editor models, derives region bounds from
 * a curve, and builds names for preset copies. ConvertTransferFunctionPresets maps each preset
 * through ConvertTransferFunctionPreset, which copies the title, Id and zero-offset control
 * points. ConvertTFModelToPresetData reads a curve's control points, which come in pairs, one pair
 * per region, and returns them together with regionCount + 1 bounds.
 * CreateTransferFunctionModelFromCustomPresetData goes the other way: it pairs model control
 * points into regions and assigns widths. GenerateNewPresetName adds or rebuilds a "-copy" suffix
 * and asks GenerateCopyNumber for the first unused number, sharing only the static copy text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.TransferFunction;
using Evvovik.Sidexis.Business.Common.Contracts.Annotations;
using Evvovik.Sidexis.Common.Resources.Properties;
using Evvovik.Sidexis.Presentation.Common.Histogram;
using Evvovik.TransferFunctionEditor.Models;
using RegionsEnum = VelnoLin.Business.MediaManagement.TransferFunction.RegionsEnum;


namespace Evvovik.TransferFunctionEditor.Utility
{
    public abstract class TFPresetUtility
    {
        /// <summary>
        /// Read once when the type initializes, so later culture changes are not reflected in
        /// generated names.
        /// </summary>
        private static readonly String _localizedCopyString = Evvovik.Sidexis.Common.Resources.Properties.Resources.Title_Session_Copy;
        /// <summary>
        /// Convert <see cref="TransferFunctionEditorPreset"/> to <see cref="ITransferFunctionModel"/>
        /// </summary>
        /// <param name="transferFunctionEditorPreset"></param>
        /// <returns></returns>
        public static ITransferFunctionModel ConvertTransferFunctionPreset(TransferFunctionEditorPreset transferFunctionEditorPreset)
        {
            string transferFunctionModelTitle = transferFunctionEditorPreset.Title;
            // Point order is kept, and every point starts with an offset of 0, whatever it had
            // before.
            List<ControlPointModel> transferFunctionModelControlPoints = transferFunctionEditorPreset.ControlPoints.Select(presetControlPoint => new ControlPointModel(presetControlPoint.Value, presetControlPoint.Color, 0))
                .ToList();
            TransferFunctionModel resultTransferFunction = new TransferFunctionModel(transferFunctionModelTitle, transferFunctionModelControlPoints)
                {Id = transferFunctionEditorPreset.Id};
            return resultTransferFunction;
        }

        /// <summary>
        /// Convert list of <see cref="TransferFunctionEditorPreset"/> to list of <see cref="ITransferFunctionModel"/>
        /// </summary>
        /// <param name="transferFunctionEditorPresets"></param>
        /// <returns></returns>
        public static List<ITransferFunctionModel> ConvertTransferFunctionPresets(List<TransferFunctionEditorPreset> transferFunctionEditorPresets)
        {
            // An empty input list yields an empty result list.
            List<ITransferFunctionModel> resultList = new List<ITransferFunctionModel>();
            foreach (TransferFunctionEditorPreset preset in transferFunctionEditorPresets)
            {
                ITransferFunctionModel transferFunctionModel = ConvertTransferFunctionPreset(preset);
                resultList.Add(transferFunctionModel);
            }
            return resultList;
        }

        /// <summary>
        /// Get List of <see cref="PresetControlPoint"/> and RegionBounds from given <see cref="TransferCurveModel"/>
        /// </summary>
        /// <param name="model">Selected model</param>
        /// <param name="regionCount">Number of selected regions</param>
        /// <param name="regionBounds">Calculated bounds for each region (start and end value)</param>
        public static List<PresetControlPoint> ConvertTFModelToPresetData([NotNull] TransferCurveModel model, int regionCount, out double[] regionBounds)
        {
            List<PresetControlPoint> controlPointTraces = new List<PresetControlPoint>();
            // The array holds regionCount + 1 entries. Index 0 is set to 0 here but is overwritten
            // by the first point's value if any points exist. The last entry is always forced to
            // 1.
            regionBounds = new double[regionCount + 1];

            int index = 0;
            double centerRangeValue = 0;

            regionBounds[0] = 0;
            //create list containing all control points
            foreach (IControlPointModel regionModel in model.Regions)
            {
                // save PresetControlPoint
                PresetControlPoint controlPointPresetModel = new PresetControlPoint();
                controlPointPresetModel.Color = regionModel.Color;
                controlPointPresetModel.Value = regionModel.Value;
                controlPointTraces.Add(controlPointPresetModel);

                // calculate bounds
                if (index > 1 && index < 2 * (regionCount - 1))
                {
                    // Interior points (index 2 up to 2*(regionCount-1)-1) work in pairs. The even
                    // point becomes the center, and the odd point sets the bound at center minus
                    // half the gap. Example: v2=0.4 and v3=0.5 give bounds[1] = 0.4 - 0.05 = 0.35.
                    if (index % 2 == 0)
                    {
                        centerRangeValue = regionModel.Value;
                    }
                    else
                    {
                        double difference = regionModel.Value - centerRangeValue;
                        double average = 0.5 * difference;
                        regionBounds[index / 2] = centerRangeValue - average;
                    }
                }
                else
                {
                    if (index % 2 == 0)
                    {
                        // Outside the interior range, only even indices write a bound, using their
                        // raw value. With 3 regions, index 0 sets bounds[0] and index 4 sets
                        // bounds[2], while odd points add nothing.
                        regionBounds[index / 2] = regionModel.Value;
                    }
                }

                index++;
            }

            // The upper end is fixed at 1 regardless of the last point's value.
            regionBounds[regionCount] = 1;
            return controlPointTraces;
        }


        /// <summary>
        /// Save given preset data into <see cref="TransferCurveModel"/>
        /// </summary>
        /// <param name="model">Model with default control points</param>
        /// <param name="preset">Corresponding wanted preset</param>
        /// <param name="regionEnums">List of regions from selected model</param>
        public static TransferCurveModel CreateTransferFunctionModelFromCustomPresetData(ITransferFunctionModel model,
            TransferFunctionEditorPreset preset, RegionsEnum[] regionEnums)
        {
            // create new LUT model based on preset
            TransferCurveModel resultModel = new TransferCurveModel(
                preset.IsImmutable, preset.Title, preset.Id);

            // Region count is bounds minus one. The model must therefore hold at least
            // 2*presetCount control points of concrete type ControlPointModel, and regionEnums at
            // least presetCount entries.
            int presetCount = preset.RegionBounds.Length - 1;
            for (int i = 0; i < presetCount; i++)
            {
                ControlPointModel lower = (ControlPointModel)model.ControlPoints[i * 2];
                ControlPointModel upper = (ControlPointModel)model.ControlPoints[i * 2 + 1];

                RegionData regionData = new RegionData();
                regionData.LowerControlPoint = lower;
                regionData.UpperControlPoint = upper;
                // This value is replaced in every branch below.
                double width = (upper.Value - lower.Value) * 2;

                // The first region is measured from 0 to its upper point, and the last region from
                // lower to upper. Middle regions double their span, so lower 0.3 and upper 0.4
                // give 0.2. With only one region, the first branch wins.
                if (i == 0)
                {
                    width = upper.Value - 0;
                    regionData.RegionWidth = width;
                }
                else if (i == presetCount - 1)
                {
                    width = upper.Value - lower.Value;
                    regionData.RegionWidth = width;
                }
                else
                {
                    width = (upper.Value - lower.Value) * 2;
                    regionData.RegionWidth = width;
                }

                // Regions are stored in the order of regionEnums, so index i must match the i-th
                // point pair.
                resultModel.SetRegionData(regionEnums[i], regionData);
            }
            return resultModel;
        }

        /// <summary>
        /// Generates a name for a custom preset copy
        /// </summary>
        public static string GenerateNewPresetName(string currentPresetName, IList<string> existingPresetNames)
        {
            string presetName = currentPresetName;
            String postFix = String.Empty;
            
            // A name counts as an existing copy when its last hyphen-separated part begins with
            // the copy text. For example, with a copy text of "Copy", "Bone" becomes "Bone-Copy"
            // plus a number. "Bone-Copy2" is first reduced to "Bone-Copy" and then renumbered.
            String[] separated = presetName.Split(new[] {"-"}, StringSplitOptions.None);
            if (separated.Length == 0 || !separated[separated.Length - 1].StartsWith(_localizedCopyString))
            {
                presetName += "-" + _localizedCopyString;
                postFix += GenerateCopyNumber(presetName, existingPresetNames);
            }//If current Title already has a "copy number". Do copy number +1
            else
            {
                presetName = "";
                // All parts except the last are rejoined with hyphens, so hyphens inside the base
                // name survive: "A-B-Copy3" becomes "A-B".
                for (int i = 0; i < separated.Length - 1; i++)
                {
                    presetName += separated[i];
                    if (i < separated.Length - 2)
                        presetName += "-";
                }
                
                presetName += "-" + _localizedCopyString;
                postFix += GenerateCopyNumber(presetName, existingPresetNames);
            }
            // The number is appended directly, with no separator after the copy text.
            return presetName + postFix;
        }

        /// <summary>
        /// Looks up existing presets that start with the same phrase as Entry title
        /// </summary>
        private static int GenerateCopyNumber(string testPrefix, IList<string> existingPresetNames)
        {
            // Any name that merely starts with the prefix is counted, including "X-Copy10" or
            // "X-CopyOld". This can push the starting guess past gaps in the numbering.
            List<string> usedCopies = existingPresetNames.Where(name => name.StartsWith(testPrefix)).ToList();
            // The search starts at count + 1 and moves up until the name is free. With "X-Copy1"
            // and "X-Copy3" present, the count is 2, so it tries 3, finds it taken, and returns 4.
            int calculatedCopyNumber = usedCopies.Count + 1;
            
            bool doesTitleExist = true;
            while (doesTitleExist)
            {
                string testTitle = testPrefix + calculatedCopyNumber;
                if (!usedCopies.Contains(testTitle))
                    doesTitleExist = false;
                else
                    calculatedCopyNumber++;
            }

            return calculatedCopyNumber;
        }
    }
}
