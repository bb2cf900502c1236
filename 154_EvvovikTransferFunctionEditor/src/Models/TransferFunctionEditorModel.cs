/*
 * Backs a transfer-function editor session. The constructor loads the editor's preset list from
 * global configuration, creating or repairing the eight built-in presets, adds a per-volume
 * material preset when the volume has material information, and builds a 3D perspective frame for
 * the volume. Create, save, reorder and delete each change the single in-memory preset list held
 * by the configuration, then persist it through SavePresetConfig. That save first removes every
 * preset titled OPSL_PRESET from the list, so the material preset never reaches storage and drops
 * out of memory at the first save. Cancel and Apply end the session by saving and then signalling
 * the processing token.
 */
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Interaction;
using VelnoLin.Business.MediaManagement.Interaction;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.TransferFunction;
using VelnoLin.Business.MediaManagement.TransferFunction;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Fundamentals.Logging.Contracts;
using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame;
using VelnoLin.Tools.Callbacks;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.TransferFunctionEditor.Configurations;
using Evvovik.TransferFunctionEditor.Utility;
using Evvovik.TransferFunctionEditor.ViewModels;

namespace Evvovik.TransferFunctionEditor.Models
{
    public class TransferFunctionEditorModel
    {
        #region Fields

        /// <summary>
        /// Presets are matched to these titles by exact string equality on Title. If a title
        /// changes, stored presets with the old title no longer match, and the constructor appends
        /// a fresh default under the new title.
        /// </summary>
        public static readonly string ORIGINAL_PRESET = "Original";
        public static readonly string AXEOS_PRESET = "Axeos";
        public static readonly string IMPLANT_PRESET = "Implant Color";
        public static readonly string GERM_PRESET = "Germ Position";
        public static readonly string HIGHD_PRESET = "High Density";
        public static readonly string BONE_TIS_PRESET = "Bone & Tissue";
        public static readonly string SOLID_PRESET = "Solid";
        public static readonly string AIR_PRESET = "Air";
        /// <summary>
        /// Title of the volume-derived material preset. It is not in IMMUTABLE_PRESET_NAMES, so the
        /// constructor never restores it from defaults. SavePresetConfig strips every preset with
        /// this title before storing.
        /// </summary>
        public static readonly string OPSL_PRESET = "OPS / OPSL";

        /// <summary>
        /// The constructor looks up each of these eight titles in the loaded list and restores
        /// missing ones by filtering CreateDefaultTransferFunctions by title. Each title here
        /// therefore needs a matching default there. A title with no default would be found missing
        /// on every run, and nothing would be added for it.
        /// </summary>
        public static readonly string[] IMMUTABLE_PRESET_NAMES = new[]
        {
            ORIGINAL_PRESET, AXEOS_PRESET, IMPLANT_PRESET, GERM_PRESET, HIGHD_PRESET, BONE_TIS_PRESET, SOLID_PRESET, AIR_PRESET
        };

        /// <summary>
        /// Channel for the session's outcome: Apply calls OnSuccess with the finished transfer
        /// function, and Cancel calls OnCancellation.
        /// </summary>
        private readonly ProcessingToken<ITransferFunctionModel> _processingToken;
        private readonly ILogger _logger;
        private readonly IOwsCategorizedConfiguration _configuration;
        /// <summary>
        /// Not readonly. It holds the configuration object whose TransferFunctionEditorPresets list
        /// is exposed by the property of the same name and changed in place by every edit method.
        /// </summary>
        private TransferFunctionEditorConfiguration _transferFunctionEditorConfig;
        /// <summary>
        /// Read once in the constructor from the first control point of the initial transfer
        /// function, and added back onto the result in Apply.
        /// </summary>
        private readonly double _transferFunctionOffset;
        private readonly IMediaFrameVol3DModel _mediaFrameVolumeModel;
        /// <summary>
        /// Assigned once in the constructor, after the material preset has been inserted. Later
        /// create, save, reorder and delete calls change only the configuration's list and never
        /// reassign this field.
        /// </summary>
        private readonly List<ITransferFunctionModel> _transferFunctionPresetModels;
        /// <summary>
        /// Offset-free form of the initial transfer function, exposed as InitialTF.
        /// </summary>
        private readonly ITransferFunctionModel _transferFunctionWithoutOffset;
        private readonly double _boneValueShift;

        #endregion

        #region Constructor

        public TransferFunctionEditorModel(Evvovik.Sidexis.Business.Common.Contracts.MediaFrame.ISidexisMediaFrameFactory sidexisMediaFrameFactory,
                                           IVolumeModel volume,
                                           ProcessingToken<ITransferFunctionModel> processingToken,
                                           IOwsCategorizedConfiguration configuration,
                                           ITransferFunctionModel initialTransferFunction,
                                           double boneValueShift,
                                           ILoggerService loggerService)
        {
            _logger = loggerService.GetLogger("TransferFunctionEditorLogger");

            _processingToken = processingToken;

            // The bone value shift is always taken from the volume and added on the provided value
            double boneValueShiftVolume = volume.EffectiveGrayscaleAdjustment.BoneShiftValue;
            // Example: a provided value of 2.5 and a volume BoneShiftValue of 1.0 give 3.5. That
            // sum is what the frame receives as its BoneValueShift further down.
            _boneValueShift = boneValueShift + boneValueShiftVolume;
            // Only control point 0 is read, so the initial transfer function needs at least one
            // control point; an empty list fails here.
            _transferFunctionOffset = initialTransferFunction.ControlPoints[0].CurrentValueOffset;
            // The editor works on this offset-free copy. Apply restores the offset with
            // AddOffsetToTransferFunction and TransferFunctionOffset.
            _transferFunctionWithoutOffset = TransferFunctionUtility.RemoveOffsetFromTransferFunction(initialTransferFunction);

            // This must be assigned before the branch below, because both the initialization path
            // and the repair path call SavePresetConfig, which stores through _configuration.
            _configuration = configuration;
            var transferFunctionEditorConfig = configuration.LoadGlobalConfigurationFor<TransferFunctionEditorConfiguration>();
            // Full defaults are created only for a null configuration, a null list or an empty
            // list. Any non-empty list goes to the repair branch, even one holding only user
            // presets, and its entries are kept.
            if (transferFunctionEditorConfig == null || transferFunctionEditorConfig.TransferFunctionEditorPresets == null || transferFunctionEditorConfig.TransferFunctionEditorPresets.Count < 1)
            {
                _logger.Info("Creating new Transferfunction Presets...");
                // InitializeTransferFunctionConfiguration also stores the new configuration before
                // returning it.
                transferFunctionEditorConfig = InitializeTransferFunctionConfiguration();
            }
            else
            {
                var missingPresets = new List<string>();
                // Collects every immutable title that has no preset with an exactly equal Title in
                // the loaded list.
                foreach (var immutablePresetName in IMMUTABLE_PRESET_NAMES)
                {
                    var preset = transferFunctionEditorConfig.TransferFunctionEditorPresets.FirstOrDefault(p => p.Title == immutablePresetName);
                    if (preset == null)
                    {
                        missingPresets.Add(immutablePresetName);
                    }
                }

                if (missingPresets.Any())
                {
                    //Create the missing presets
                    var missingDefaultPresets = CreateDefaultTransferFunctions().Where(preset => missingPresets.Contains(preset.Title));
                    // All eight defaults are generated with new GUIDs, and only those whose titles
                    // are missing are kept. They are appended at the end, so a restored preset
                    // lands after any existing presets, not at its default position.
                    transferFunctionEditorConfig.TransferFunctionEditorPresets.AddRange(missingDefaultPresets);
                    // The configuration is stored only when at least one preset was restored.
                    SavePresetConfig(transferFunctionEditorConfig);
                }
            }

            // Must come before the loop below, because the TransferFunctionEditorPresets property
            // reads through this field.
            _transferFunctionEditorConfig = transferFunctionEditorConfig;

            bool savePreset = false;

            foreach (var transferFunctionEditorPreset in TransferFunctionEditorPresets)
            {
                // A preset with an empty GhostId gets a new GUID. The flag makes one save cover
                // all such updates after the loop.
                if (transferFunctionEditorPreset.GhostId.Equals(Guid.Empty))
                {
                    transferFunctionEditorPreset.GhostId = Guid.NewGuid();
                    savePreset = true;
                }
            }

            if (savePreset)
            {
                SavePresetConfig(_transferFunctionEditorConfig);
            }

            // Runs after all the saves above, so the inserted material preset is present in memory
            // but not yet stored. SavePresetConfig removes it on any later store.
            AddMaterialParameterPreset(volume);

            // create frame and set interaction
            _mediaFrameVolumeModel = sidexisMediaFrameFactory.CreateFrame(volume, MFTypes.Perspective3D) as IMediaFrameVol3DModel;
            // The 'as' cast yields null when the factory returns null or a frame that does not
            // implement IMediaFrameVol3DModel. In that case only an error is logged, and the
            // interaction, bone shift and mesh opacity are left unset.
            if (MediaFrameVolumeModel is null)
            {
                LogError("MediaFrameVolumeModel is null!");
            }
            else
            {
                MediaFrameVolumeModel.SetInteraction(new TransferFunctionInteraction());
                // Passes the combined shift, the caller's value plus the volume's BoneShiftValue,
                // to the rendering frame.
                MediaFrameVolumeModel.BoneValueShift = BoneValueShift;

                // for improving performance, the mesh opacity is set to 0
                MediaFrameVolumeModel.MeshOpacity = 0;
            }

            // Runs after AddMaterialParameterPreset, so the material preset, when inserted, is
            // part of the list being converted.
            _transferFunctionPresetModels = TFPresetUtility.ConvertTransferFunctionPresets(transferFunctionEditorConfig.TransferFunctionEditorPresets);
        }

        #endregion

        #region Properties

        public double TransferFunctionOffset => _transferFunctionOffset;
        public IMediaFrameVol3DModel MediaFrameVolumeModel => _mediaFrameVolumeModel;
        public List<ITransferFunctionModel> TransferFunctionPresetModels => _transferFunctionPresetModels;
        /// <summary>
        /// This is the live list, not a copy. Index-based calls such as SavePresetArrangement use
        /// its current positions, which include the material preset at index 1 until the first save
        /// removes it.
        /// </summary>
        public List<TransferFunctionEditorPreset> TransferFunctionEditorPresets => _transferFunctionEditorConfig.TransferFunctionEditorPresets;
        /// <summary>
        /// The initial transfer function with the offset from its first control point removed.
        /// </summary>
        public ITransferFunctionModel InitialTF => _transferFunctionWithoutOffset;
        public double BoneValueShift => _boneValueShift;
        public ILogger Logger => _logger;

        #endregion

        #region Public methods

        public void Cancel()
        {
            _logger.Debug("Editor Canceled: storing global configuration...");

            // The save removes any OPSL_PRESET entry from the shared list before storing, and only
            // then is the token signalled as cancelled.
            SavePresetConfig(_transferFunctionEditorConfig);
            _processingToken.OnCancellation();
        }

        public void CreateTransferFunctionPreset(TransferFunctionEditorPreset selectedPreset)
        {
            _logger.Info("Create new transfer function preset...");
            // Appended at the end with no check for a duplicate Id or title. A preset titled
            // OPSL_PRESET would be removed again by the save that follows.
            _transferFunctionEditorConfig.TransferFunctionEditorPresets.Add(selectedPreset);
            SavePresetConfig(_transferFunctionEditorConfig);
        }

        public void SaveTransferFunctionPreset(TransferFunctionEditorPreset selectedPreset)
        {
            _logger.Debug("Save transfer function preset...");
            // The stored preset is found by Id. If none matches, an error is logged and nothing is
            // saved.
            var preset = _transferFunctionEditorConfig.TransferFunctionEditorPresets.FirstOrDefault(p => p.Id == selectedPreset.Id);
            if (preset == null)
            {
                LogError("The preset which shall be saved is not an element of the config's preset list!");
                return;
            }

            // Only ControlPoints is taken from the argument. The stored preset's title, norm
            // values and ids stay as they were.
            preset.ControlPoints = selectedPreset.ControlPoints;
            SavePresetConfig(_transferFunctionEditorConfig);
        }

        /// <summary>
        /// Moves the preset at removeIndex so that it sits where insertIndex pointed in the list
        /// before removal. Example with [A,B,C,D]: (3,1) gives [A,D,B,C], and (0,2) gives
        /// [B,A,C,D]. The pairs (i,i) and (i,i+1) leave the order unchanged.
        /// </summary>
        public void SavePresetArrangement(int removeIndex, int insertIndex)
        {
            // An out-of-range removeIndex throws here from the List indexer, before the list is
            // modified.
            var presetToInsert = _transferFunctionEditorConfig.TransferFunctionEditorPresets[removeIndex];

            // Moving toward the front: positions before removeIndex are not shifted by the
            // removal, so insertIndex is used as given.
            if (insertIndex <= removeIndex)
            {
                _transferFunctionEditorConfig.TransferFunctionEditorPresets.RemoveAt(removeIndex);
                _transferFunctionEditorConfig.TransferFunctionEditorPresets.Insert(insertIndex, presetToInsert);
            }
            else
            {
                // The same element as presetToInsert. Removing it shifts every later item down one
                // place, hence insertIndex - 1. Example: with (0,2), A is removed, leaving
                // [B,C,D], and inserted at 1, giving [B,A,C,D].
                var helper = _transferFunctionEditorConfig.TransferFunctionEditorPresets[removeIndex];
                _transferFunctionEditorConfig.TransferFunctionEditorPresets.RemoveAt(removeIndex);
                _transferFunctionEditorConfig.TransferFunctionEditorPresets.Insert(insertIndex - 1, helper);
            }

            // The new order is stored. Any OPSL_PRESET entry is stripped by this save, which also
            // shifts the indices of later presets in memory.
            SavePresetConfig(_transferFunctionEditorConfig);
        }

        public void DeleteTransferFunctionPreset(Guid presetGuid)
        {
            _logger.Debug("Deleting transfer function preset...");

            // Matches on Id only, so a GhostId passed here finds nothing. Nothing stops an
            // immutable preset from being removed here, but the next constructor run restores it
            // from defaults with new GUIDs.
            var presetToRemove = _transferFunctionEditorConfig.TransferFunctionEditorPresets.FirstOrDefault(p => p.Id.Equals(presetGuid));
            if (presetToRemove == null)
            {
                LogError("Preset to remove cannot be found! Either the preset is not part of the config's preset list, or the ghost id was used for the delete call!");
                return;
            }

            _transferFunctionEditorConfig.TransferFunctionEditorPresets.Remove(presetToRemove);
            SavePresetConfig(_transferFunctionEditorConfig);
        }

        public void LogError(string errorMessage)
        {
            _logger.Error(errorMessage);
        }

        public void LogWarning(string warningMessage)
        {
            _logger.Error(warningMessage);
        }

        #endregion

        #region Internal methods

        internal void Apply(TransferFunctionPresetViewModel selectedTransferFunction)
        {
            _logger.Debug("Apply new Transfer function, storing global configuration...");
            // Stored before the token is signalled, and again without the OPSL_PRESET entry.
            SavePresetConfig(_transferFunctionEditorConfig);

            // The new transfer function has to assign the id which was used to identify the active
            // transfer function.
            ITransferFunctionModel transferFunction =
                TransferFunctionUtility.AddOffsetToTransferFunction(MediaFrameVolumeModel.TransferFunction, TransferFunctionOffset);
            // Replaces the Id of the new function with the active transfer function's id from the
            // view model, so the receiver can match the result to the function being edited.
            transferFunction.Id = selectedTransferFunction.ActiveTransferFunctionId;

            _logger.Debug($"TransferFunctionEditor: Token.OnSuccess()...");
            // Hands the offset-restored transfer function to the waiting token.
            _processingToken.OnSuccess(transferFunction);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Creates the default transfer function presets.
        /// </summary>
        private static List<TransferFunctionEditorPreset> CreateDefaultTransferFunctions()
        {
            #region Original

            // Every default is built the same way: eight norm values ending in 1, 1, and fourteen
            // control points in seven pairs of equal colour, in non-decreasing value order from 0
            // to 1. Color.FromArgb takes alpha first. The final pair at 1 is transparent in every
            // default, and the first pair is transparent in all but Air.
            double[] originalNormValues = { 0, 0.39172413793103456, 0.47724137931034477, 0.6427586206896552, 0.6979310344827587, 0.8179310344827586, 1, 1 };
            List<PresetControlPoint> originalPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.38068965517241377, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.4048275862068966, Color = Color.FromArgb(19, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.4531034482758621, Color = Color.FromArgb(19, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.5186206896551724, Color = Color.FromArgb(87, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.6013793103448276, Color = Color.FromArgb(87, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.6565517241379311, Color = Color.FromArgb(118, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.6841379310344827, Color = Color.FromArgb(118, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.7279310344827586, Color = Color.FromArgb(134, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.7879310344827586, Color = Color.FromArgb(134, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.863448275862069, Color = Color.FromArgb(174, 247, 247, 247) },
                new PresetControlPoint() { Value = 0.9544827586206897, Color = Color.FromArgb(174, 247, 247, 247) },
                new PresetControlPoint() { Value = 1, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            // Each call creates two new GUIDs, so every call of CreateDefaultTransferFunctions,
            // including the repair path in the constructor, yields presets with fresh ids.
            TransferFunctionEditorPreset originalTransferFunctionPreset = new TransferFunctionEditorPreset(ORIGINAL_PRESET,
                                                                                                           Guid.NewGuid(),
                                                                                                           Guid.NewGuid(),
                                                                                                           true,
                                                                                                           originalNormValues,
                                                                                                           originalPresetControlPoints);

            #endregion

            #region Axeos

            // Same layout as Original, with one difference: the second control point sits exactly
            // on the second norm value.
            double[] axeosNormValues = { 0, 0.397887323943662, 0.44718309859154926, 0.5387323943661972, 0.5974178403755869, 0.7253521126760563, 1, 1 };
            List<PresetControlPoint> axeosPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.397887323943662, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.4102112676056338, Color = Color.FromArgb(39, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.43485915492957744, Color = Color.FromArgb(39, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.471537558685446, Color = Color.FromArgb(122, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.5202464788732394, Color = Color.FromArgb(122, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.5674882629107981, Color = Color.FromArgb(173, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.6132629107981221, Color = Color.FromArgb(173, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.6810446009389671, Color = Color.FromArgb(135, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.7708333333333334, Color = Color.FromArgb(135, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.8617957746478874, Color = Color.FromArgb(174, 247, 247, 247) },
                new PresetControlPoint() { Value = 0.9539319248826291, Color = Color.FromArgb(174, 247, 247, 247) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset axeosTransferFunctionPreset = new TransferFunctionEditorPreset(AXEOS_PRESET,
                                                                                                        Guid.NewGuid(),
                                                                                                        Guid.NewGuid(),
                                                                                                        true,
                                                                                                        axeosNormValues,
                                                                                                        axeosPresetControlPoints);

            #endregion

            #region Implant

            // The second control point equals the second norm value here as well. Solid reuses
            // this exact norm value array.
            double[] implantNormValues = { 0, 0.37142857142857144, 0.5196428571428573, 0.6375000000000001, 0.6732142857142858, 0.8375000000000001, 1, 1 };
            List<PresetControlPoint> implantPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.37142857142857144, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.40848214285714285, Color = Color.FromArgb(9, 203, 163, 119) },
                new PresetControlPoint() { Value = 0.4825892857142857, Color = Color.FromArgb(9, 203, 163, 119) },
                new PresetControlPoint() { Value = 0.5491071428571429, Color = Color.FromArgb(94, 206, 171, 125) },
                new PresetControlPoint() { Value = 0.6080357142857142, Color = Color.FromArgb(94, 206, 171, 125) },
                new PresetControlPoint() { Value = 0.6464285714285715, Color = Color.FromArgb(230, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.6642857142857143, Color = Color.FromArgb(230, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.7142857142857143, Color = Color.FromArgb(172, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.7964285714285714, Color = Color.FromArgb(172, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.878125, Color = Color.FromArgb(232, 47, 17, 247) },
                new PresetControlPoint() { Value = 0.959375, Color = Color.FromArgb(232, 47, 17, 247) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset implantTransferFunctionPreset = new TransferFunctionEditorPreset(IMPLANT_PRESET,
                                                                                                          Guid.NewGuid(),
                                                                                                          Guid.NewGuid(),
                                                                                                          true,
                                                                                                          implantNormValues,
                                                                                                          implantPresetControlPoints);

            #endregion

            #region GermPosition

            // Every inner pair here is fully opaque (alpha 255). Only the end pairs are
            // transparent.
            double[] germPositionNormValues = { 0, 0.46964285714285714, 0.6017857142857144, 0.6624999999999999, 0.6982142857142857, 0.8178571428571428, 1, 1 };
            List<PresetControlPoint> germPositionPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.46964285714285714, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.5026785714285714, Color = Color.FromArgb(255, 205, 15, 102) },
                new PresetControlPoint() { Value = 0.56875, Color = Color.FromArgb(255, 205, 15, 102) },
                new PresetControlPoint() { Value = 0.6169642857142857, Color = Color.FromArgb(255, 9, 172, 131) },
                new PresetControlPoint() { Value = 0.6473214285714286, Color = Color.FromArgb(255, 9, 172, 131) },
                new PresetControlPoint() { Value = 0.6714285714285714, Color = Color.FromArgb(255, 12, 52, 130) },
                new PresetControlPoint() { Value = 0.6892857142857143, Color = Color.FromArgb(255, 12, 52, 130) },
                new PresetControlPoint() { Value = 0.728125, Color = Color.FromArgb(255, 17, 134, 240) },
                new PresetControlPoint() { Value = 0.7879464285714286, Color = Color.FromArgb(255, 17, 134, 240) },
                new PresetControlPoint() { Value = 0.8633928571428572, Color = Color.FromArgb(255, 67, 214, 247) },
                new PresetControlPoint() { Value = 0.9544642857142858, Color = Color.FromArgb(255, 67, 214, 247) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset germPositionTransferFunctionPreset = new TransferFunctionEditorPreset(GERM_PRESET,
                                                                                                               Guid.NewGuid(),
                                                                                                               Guid.NewGuid(),
                                                                                                               true,
                                                                                                               germPositionNormValues,
                                                                                                               germPositionPresetControlPoints);

            #endregion

            #region HighDensity

            // Only the pair from 0.7125 to about 0.904 has non-zero alpha (255). All other pairs
            // have alpha 0.
            double[] highDensityNormValues = { 0, 0.09305555555555556, 0.28194444444444444, 0.5305555555555556, 0.6041666666666667, 0.7986111111111112, 1, 1 };
            List<PresetControlPoint> highDensityPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.09305555555555556, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.18125, Color = Color.FromArgb(0, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.3576388888888889, Color = Color.FromArgb(0, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.46076388888888886, Color = Color.FromArgb(0, 172, 143, 105) },
                new PresetControlPoint() { Value = 0.490625, Color = Color.FromArgb(0, 172, 143, 105) },
                new PresetControlPoint() { Value = 0.5163194444444444, Color = Color.FromArgb(0, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.5378472222222223, Color = Color.FromArgb(0, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.565625, Color = Color.FromArgb(0, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.5996527777777778, Color = Color.FromArgb(0, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.7125, Color = Color.FromArgb(255, 131, 127, 123) },
                new PresetControlPoint() { Value = 0.9041666666666667, Color = Color.FromArgb(255, 131, 127, 123) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset highDensityTransferFunctionPreset = new TransferFunctionEditorPreset(HIGHD_PRESET,
                                                                                                              Guid.NewGuid(),
                                                                                                              Guid.NewGuid(),
                                                                                                              true,
                                                                                                              highDensityNormValues,
                                                                                                              highDensityPresetControlPoints);

            #endregion

            #region BoneTssue

            // The second norm value and the second control point here are close but not equal.
            double[] boneTissuveNormValues = { 0, 0.03571428571428571, 0.4928571428571428, 0.6678571428571429, 0.7428571428571429, 0.8821428571428571, 1, 1 };
            List<PresetControlPoint> boneTissuePresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.03611111111111111, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.14548611111111112, Color = Color.FromArgb(3, 46, 205, 131) },
                new PresetControlPoint() { Value = 0.3642361111111111, Color = Color.FromArgb(3, 46, 205, 131) },
                new PresetControlPoint() { Value = 0.5222222222222223, Color = Color.FromArgb(83, 193, 92, 75) },
                new PresetControlPoint() { Value = 0.6194444444444445, Color = Color.FromArgb(83, 193, 92, 75) },
                new PresetControlPoint() { Value = 0.6868055555555556, Color = Color.FromArgb(242, 110, 130, 102) },
                new PresetControlPoint() { Value = 0.7243055555555555, Color = Color.FromArgb(242, 110, 130, 102) },
                new PresetControlPoint() { Value = 0.7777777777777778, Color = Color.FromArgb(161, 234, 232, 240) },
                new PresetControlPoint() { Value = 0.8472222222222222, Color = Color.FromArgb(161, 234, 232, 240) },
                new PresetControlPoint() { Value = 0.9114583333333334, Color = Color.FromArgb(174, 42, 34, 247) },
                new PresetControlPoint() { Value = 0.9704861111111112, Color = Color.FromArgb(174, 42, 34, 247) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1.0, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset boneTissueTransferFunctionPreset = new TransferFunctionEditorPreset(BONE_TIS_PRESET,
                                                                                                             Guid.NewGuid(),
                                                                                                             Guid.NewGuid(),
                                                                                                             true,
                                                                                                             boneTissuveNormValues,
                                                                                                             boneTissuePresetControlPoints);

            #endregion

            #region Solid

            // Identical norm values to Implant Color, while the control points and colours differ.
            double[] solidNormValues = { 0, 0.37142857142857144, 0.5196428571428573, 0.6375000000000001, 0.6732142857142858, 0.8375000000000001, 1, 1 };
            List<PresetControlPoint> solidPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.24027777777777778, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 0.2590277777777778, Color = Color.FromArgb(0, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.2965277777777778, Color = Color.FromArgb(0, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.34618055555555555, Color = Color.FromArgb(0, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.4079861111111111, Color = Color.FromArgb(0, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.49756944444444445, Color = Color.FromArgb(175, 130, 126, 126) },
                new PresetControlPoint() { Value = 0.6149305555555555, Color = Color.FromArgb(175, 130, 126, 126) },
                new PresetControlPoint() { Value = 0.7152777777777778, Color = Color.FromArgb(247, 201, 201, 201) },
                new PresetControlPoint() { Value = 0.7986111111111112, Color = Color.FromArgb(247, 201, 201, 201) },
                new PresetControlPoint() { Value = 0.8802083333333334, Color = Color.FromArgb(255, 247, 247, 247) },
                new PresetControlPoint() { Value = 0.9600694444444444, Color = Color.FromArgb(255, 247, 247, 247) },
                new PresetControlPoint() { Value = 1, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset solidTransferFunctionPreset = new TransferFunctionEditorPreset(SOLID_PRESET,
                                                                                                        Guid.NewGuid(),
                                                                                                        Guid.NewGuid(),
                                                                                                        true,
                                                                                                        solidNormValues,
                                                                                                        solidPresetControlPoints);

            #endregion

            #region Air

            // The only non-zero alpha in this preset is the first pair, at 38. Every later pair is
            // transparent.
            double[] airNormValues = { 0, 0.1607142857142857, 0.28214285714285714, 0.5303571428571429, 0.6035714285714285, 0.7982142857142858, 1, 1 };
            List<PresetControlPoint> airPresetControlPoints = new List<PresetControlPoint>()
            {
                new PresetControlPoint() { Value = 0, Color = Color.FromArgb(38, 60, 255, 253) },
                new PresetControlPoint() { Value = 0.09305555555555556, Color = Color.FromArgb(38, 60, 255, 253) },
                new PresetControlPoint() { Value = 0.14027777777777778, Color = Color.FromArgb(0, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.23472222222222222, Color = Color.FromArgb(0, 205, 142, 111) },
                new PresetControlPoint() { Value = 0.3440972222222222, Color = Color.FromArgb(0, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.4684027777777778, Color = Color.FromArgb(0, 172, 143, 104) },
                new PresetControlPoint() { Value = 0.5489583333333333, Color = Color.FromArgb(0, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.5857638888888889, Color = Color.FromArgb(0, 130, 127, 127) },
                new PresetControlPoint() { Value = 0.6527777777777778, Color = Color.FromArgb(0, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.75, Color = Color.FromArgb(0, 240, 240, 240) },
                new PresetControlPoint() { Value = 0.8489583333333334, Color = Color.FromArgb(0, 247, 247, 247) },
                new PresetControlPoint() { Value = 0.9496527777777778, Color = Color.FromArgb(0, 247, 247, 247) },
                new PresetControlPoint() { Value = 1, Color = Color.FromArgb(0, 0, 0, 0) },
                new PresetControlPoint() { Value = 1, Color = Color.FromArgb(0, 0, 0, 0) }
            };

            TransferFunctionEditorPreset airTransferFunctionPreset = new TransferFunctionEditorPreset(AIR_PRESET,
                                                                                                      Guid.NewGuid(),
                                                                                                      Guid.NewGuid(),
                                                                                                      true,
                                                                                                      airNormValues,
                                                                                                      airPresetControlPoints);

            #endregion

            // This order becomes the preset order only for a freshly created configuration. The
            // repair path filters these presets by title and appends them, so the order does not
            // apply there.
            return new List<TransferFunctionEditorPreset>()
            {
                originalTransferFunctionPreset,
                axeosTransferFunctionPreset,
                implantTransferFunctionPreset,
                germPositionTransferFunctionPreset,
                highDensityTransferFunctionPreset,
                boneTissueTransferFunctionPreset,
                solidTransferFunctionPreset,
                airTransferFunctionPreset
            };
        }

        /// <summary>
        /// Initializes the transfer function configuration.
        /// </summary>
        private TransferFunctionEditorConfiguration InitializeTransferFunctionConfiguration()
        {
            // Creates the transfer function presets and store the configuration
            var transferFunctionPresets = CreateDefaultTransferFunctions();

            // A new configuration holding only the eight defaults.
            var transferFunctionEditorConfiguration = new TransferFunctionEditorConfiguration()
            {
                TransferFunctionEditorPresets = transferFunctionPresets
            };

            // At this point the constructor has not yet assigned _transferFunctionEditorConfig.
            // The save works only through the argument and _configuration, which is assigned
            // earlier.
            SavePresetConfig(transferFunctionEditorConfiguration);

            // The caller assigns this configuration to _transferFunctionEditorConfig afterwards.
            return transferFunctionEditorConfiguration;
        }

        /// <summary>
        /// Adds a new transfer function preset, containing the actual control points and norm
        /// values of the transfer function of the volume
        /// </summary>
        /// <param name="volume">Volume for which control points and norm values will be determined</param>
        private void AddMaterialParameterPreset(IVolumeModel volume)
        {
            // Add material parameter values as preset if material parameters exist
            if (volume is not null && volume.MaterialInformation?.Any() == true)
            {
                // Determine control points and norm values of the transfer function
                TransferFunctionModel tf = TransferFunctionFactory.CreateTransferFunctionForMaterialParams(volume);

                // Prepare control point list for the preset
                List<PresetControlPoint> controlPoints = new List<PresetControlPoint>();
                // Only Value and Color of each control point are copied into the preset.
                foreach (var cp in tf.ControlPoints)
                {
                    controlPoints.Add(new PresetControlPoint() { Value = cp.Value, Color = cp.Color });
                }

                // Determine and save the bounds of the regions
                double[] normValues = TransferFunctionFactory.CalcRegionBoundsForTF(tf);

                // Create and save the preset
                TransferFunctionEditorPreset tfEditorPreset = new TransferFunctionEditorPreset(OPSL_PRESET, Guid.NewGuid(), Guid.NewGuid(), true, normValues, controlPoints);
                // Index 1 places the material preset right after whichever preset is first. The
                // list is never empty here, because the constructor restores all eight immutable
                // titles first. SavePresetConfig strips presets by OPSL_PRESET title from this
                // same list before storing, so the first save drops the preset from
                // TransferFunctionEditorPresets as well.
                TransferFunctionEditorPresets.Insert(1, tfEditorPreset);
            }
        }

        /// <summary>
        /// Saves the preset configuration.
        /// </summary>
        /// <param name="config">New configuration</param>
        private void SavePresetConfig(TransferFunctionEditorConfiguration config)
        {
            // Remove the OPS preset, because it is just a temporal preset
            config.TransferFunctionEditorPresets.RemoveAll(tf => tf.Title == OPSL_PRESET);

            // Store the global configuration
            _configuration.StoreGlobalConfigurationFor(config);
        }

        #endregion
    }
}
