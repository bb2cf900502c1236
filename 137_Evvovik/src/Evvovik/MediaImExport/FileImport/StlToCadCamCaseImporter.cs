/*
 * Turns STL file paths into a media info whose delegates later build a CAD/CAM case model from the
 * files. The import delegate wraps a freshly loaded case in a scan model, and the load delegate
 * returns the case with every model in its tree marked loaded. Editor results passed to the update
 * delegate are stored per path array. A later load for the same paths finds them and applies the
 * normal flip, the mesh transformation and the per-file accept choices. Settings therefore take
 * effect only for loads that run after the update.
 */
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.CadCam;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaAspects;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Tools.Extensions;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Media.Media3D;

namespace Evvovik.MediaImExport.FileImport
{
  /// <summary>
  /// Imports stl files (according to <see href="https://en.wikipedia.org/wiki/STL_(file_format)" />) as CAD/CAM cases.</summary>
  public class StlToCadCamCaseImporter : IStlToCadCamCaseImporter
  {
    /// <summary>
    /// Array keys use the default comparer, so they match by reference, which is why lookups walk
    /// the keys and compare contents instead of indexing.
    /// </summary>
    private Dictionary<string[], ICadCamEditorResult> _cadCamCaseSettingsPerImportItem;

    public StlToCadCamCaseImporter()
    {
      this._cadCamCaseSettingsPerImportItem = new Dictionary<string[], ICadCamEditorResult>();
    }

    /// <summary>
    /// Try to read the specified files
    /// </summary>
    /// <param name="streamProvider">Provider with the file paths(s)</param>
    /// <returns>
    /// Media info source with for each of the given file paths one media info or null, if the formats are not supported.
    /// </returns>
    public IMediaInfoSource TryGatherMedia(IStreamProvider streamProvider)
    {
      // The stream provider supplies one path, so the case built here always holds a single mesh.
      string[] filePaths = new string[1]
      {
        streamProvider.Filepath
      };
      MediaInfo mediaInfo = CreateContainerFromSingleFiles(filePaths);
      // Null signals an unsupported input, as the contract asks.
      return mediaInfo != null ? new SingleMediaInfoSource(mediaInfo) : null;
    }

    /// <summary>Gets a value indicating whether this import plugin can be used for directory monitoring.</summary>
    public bool CanFilesBeDirectoryMonitored
    {
      get
      {
        return false;
      }
    }

    /// <summary>Get a list of file extensions which can be imported with this plugin.</summary>
    /// <returns>A list of file extensions like ".stl" ".pdf" ...</returns>
    public List<string> GetSupportedFileExtensions()
    {
      return new List<string>() { ".stl" };
    }

    /// <summary>Generates the media info from the given file paths.</summary>
    /// <param name="filePaths">The file paths.</param>
    /// <returns>The generated media info.</returns>
    public MediaInfo CreateContainerFromSingleFiles(string[] filePaths)
    {
      // A single invalid path rejects the whole set. An empty array passes this loop but fails at
      // filePaths[0] below.
      for (int index = 0; index < filePaths.Length; ++index)
      {
        if (!IsValidPath(filePaths[index]))
          return null;
      }
      return new MediaInfo(new MediaInfo.CreateImportedMediaModel((manager, progressSequenceFactory, parent) => this.ImportFactory(filePaths, manager)), filePaths[0], "CADCAM.CadCamCase", new DateTime?(), 5242880L, (string) null, (PreviewImageImportInfo) null, new PatientImportInfo?(), false)
      {
        LoadCadCamCase = new MediaInfo.LoadCadCamCaseModelDelegate(mediaFactory =>
        {
          ICadCamCaseModel cadCamCaseModel = this.LoadCadCamCase(mediaFactory, filePaths);
          // Every model under the root, the root included, is flagged loaded, so the returned case
          // counts as fully loaded.
          IMediaBaseModel[] models = ((IMediaBaseModel) ((IMediaBaseModel) cadCamCaseModel).RootNode).GetSelfAndAllChildrenModels().ToArray();
          for (int index = 0; index < models.Length; ++index)
            models[index].IsLoaded = true;
          return cadCamCaseModel;
        }),
        UpdateCadCamCase = new MediaInfo.UpdateCadCamCaseDelegate(cadCamEditorResult => this._cadCamCaseSettingsPerImportItem.Add(filePaths, cadCamEditorResult))
      };
    }

    private static bool IsValidPath(string path)
    {
      if (!string.IsNullOrEmpty(path))
      {
        // The extension check ignores case, so "A.STL" passes, and the file must also exist on
        // disk.
        if (path.EndsWith(".stl", StringComparison.OrdinalIgnoreCase))
          return File.Exists(path);
      }
      return false;
    }

    private bool IsSTLDataAlreadyAdjusted(string[] stlFilePaths, out ICadCamEditorResult resultSettings)
    {
      foreach (string[] key in this._cadCamCaseSettingsPerImportItem.Keys)
      {
        // A null key yields an int? with no value, so the length test below fails and that key is
        // skipped without calling AreEquals.
        int? keyLength = key != null ? new int?(key.Length) : new int?();
        int length = stlFilePaths.Length;
        // The length comparison runs first as a cheap filter before the element comparison. For
        // example, a stored two-path key is never compared with a one-path request.
        if (keyLength.GetValueOrDefault() == length & keyLength.HasValue && stlFilePaths.AreEquals<string[]>(key))
        {
          resultSettings = this._cadCamCaseSettingsPerImportItem[key];
          return true;
        }
      }
      resultSettings = null;
      return false;
    }

    private ICadCamCaseModel LoadCadCamCase(IMediaFactory mediaFactory, string[] filePaths)
    {
      ICadCamCaseModel cadCamCaseModel = mediaFactory.CreateMediaModel<ICadCamCaseModel>("CADCAM.CadCamCase");
      ICadCamEditorResult adjustmentSettings;
      // With no stored result, adjustmentSettings stays null and only the plain read path below is
      // used.
      bool alreadyAdjusted = this.IsSTLDataAlreadyAdjusted(filePaths, out adjustmentSettings);
      if (alreadyAdjusted)
      {
        cadCamCaseModel.MeshNormalsFlipped = adjustmentSettings.FlipNormals;
        ((ITransformationCapability) cadCamCaseModel).SetTransform(adjustmentSettings.MeshTransformation);
      }
      List<ICadCamMeshSetting> acceptedOrderedMeshSettings = new List<ICadCamMeshSetting>();
      List<StlReaderOutput> stlContents = StlToCadCamCaseImporter.ReadStlDataFromFiles(filePaths, alreadyAdjusted, adjustmentSettings, acceptedOrderedMeshSettings);
      double segmentationThreshold;
      // BuildSurfaces also returns the segmentation threshold, which must be handed on with the
      // surfaces.
      List<ISurfaceModel> surfaces = StlReader.BuildSurfaces(mediaFactory, stlContents, alreadyAdjusted, acceptedOrderedMeshSettings, out segmentationThreshold);
      cadCamCaseModel.LoadSurfaces(surfaces, segmentationThreshold);
      return cadCamCaseModel;
    }

    private static List<StlReaderOutput> ReadStlDataFromFiles(
      string[] filePaths,
      bool stlDataAlreadyAdjusted,
      ICadCamEditorResult adjustmentSettings,
      List<ICadCamMeshSetting> acceptedOrderedMeshSettings)
    {
      // Three is only the initial capacity; more files still fit.
      List<StlReaderOutput> stlReaderOutputList = new List<StlReaderOutput>(3);
      for (int index = 0; index < filePaths.Length; ++index)
      {
        bool acceptedForImport = true;
        if (stlDataAlreadyAdjusted)
        {
          Assertion.IsTrue(adjustmentSettings.MeshSettings != null);
          // Mesh settings are matched to files by position, so their counts must agree.
          Assertion.IsTrue(adjustmentSettings.MeshSettings.Count == filePaths.Length);
          // Rejected files are skipped, which keeps acceptedOrderedMeshSettings in the same order
          // and count as the returned reader outputs.
          if (!adjustmentSettings.MeshSettings[index].AcceptForImport)
            acceptedForImport = false;
          else
            acceptedOrderedMeshSettings.Add(adjustmentSettings.MeshSettings[index]);
        }
        if (acceptedForImport)
        {
          // Raw geometry is read untransformed; any adjustment comes from the case model's
          // transform.
          StlReaderOutput stlReaderOutput = StlReader.Load(filePaths[index], Matrix3D.Identity);
          stlReaderOutputList.Add(stlReaderOutput);
        }
      }
      return stlReaderOutputList;
    }

    private MediaLoadResult ImportFactory(string[] paths, IMediaFactory mediaFactory)
    {
      // The case sits as a child of a new scan model, and the scan is what the import returns.
      IScanModel mediaModel = mediaFactory.CreateMediaModel<IScanModel>("Scan");
      ICadCamCaseModel cadCamCaseModel = this.LoadCadCamCase(mediaFactory, paths);
      ((INewMediaBaseModel) mediaModel).AddChild((IMediaBaseModel) cadCamCaseModel);
      // STL import carries no orders or findings, so both collections are null.
      return new MediaLoadResult((IMediaBaseModel) mediaModel, (IReadOnlyCollection<OrderImportInfo>) null, (IReadOnlyCollection<FindingImportInfo>) null);
    }
  }
}
