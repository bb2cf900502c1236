using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.PatientManagement.Contracts;
using Evvovik.MediaStorage.Save;
using Evvovik.MediaStorage.Tools;

namespace Evvovik.MediaStorage
{
	/// <summary>
	///     A legacy-4x-compatible, ows-native image and volume exporter.
	/// </summary>
	public class RescueExport
	{
		private readonly IMediaManager _mediaManager;
		private readonly DicomSingleFrameSaver _dicomSingleFrameSaver;
		private readonly DicomMultiFrameSaver _dicomMultiFrameSaver;

		public RescueExport(IMediaManager mediaManager, DicomSingleFrameSaver dicomSingleFrameSaver, DicomMultiFrameSaver dicomMultiFrameSaver)
		{
			_mediaManager = mediaManager;
			_dicomSingleFrameSaver = dicomSingleFrameSaver;
			_dicomMultiFrameSaver = dicomMultiFrameSaver;
		}

		/// <summary>
		///     This method runs a full, ows-native-based export into the given root folder.
		///     <param name="destinationFolder">The root export folder. On misuse, export files and folders might be overwritten!</param>
		///     <param name="rootGuid">The master folder (study) ID which shall be fully, recursively exported.</param>
		///     <exception cref="IOException"/>
		/// </summary>
		public void RunRescueExport(string destinationFolder, Guid rootGuid)
		{
			// The study is loaded by its root id and the root node is cast to the root model,
			// which is needed later for the patient key.
			var rootModel = (IMediaBaseModelRoot)_mediaManager.GetMediaModel<IMediaBaseModel>(rootGuid).RootNode;
			var exportableMedia = GetExportableModels(rootModel);
			// The folder is created before anything is written; the finally block below removes it
			// again if it stays empty.
			var exportPath = GetOrCreateExportFolder(destinationFolder, rootModel);

			try {
				LoadAndWriteFiles(exportableMedia, exportPath);
			}
			finally {
				// in case anything hickup'd: remove empty directory
				if (!Directory.EnumerateFileSystemEntries(exportPath).Any()) {
					Directory.Delete(exportPath);
				}
			}
		}

		/// <summary>
		///     From the given root model, recursively grab all children. Filter them for volumes and raster images.
		/// </summary>
		private static List<IMediaBaseModel> GetExportableModels(IMediaBaseModel rootModel)
		{
			var allMedia = rootModel.GetSelfAndAllChildrenModels().ToList();
			// Volumes that do not fit in one continuous buffer are dropped here, so the throwing
			// branch in BuildDicomStream is not reached from this path.
			var exportVolumes = allMedia.OfType<IVolumeModel>().Where(VolumeExtensions.VolumeFitsInContinuousBuffer);
			var exportImages = allMedia.OfType<IRasterImageModel>();

			// Volumes come first, then raster images, and both keep their tree order.
			return exportVolumes.OfType<IMediaBaseModel>().Concat(exportImages).ToList();
		}

		/// <summary>
		///     Get/create root export folder
		/// </summary>
		private static string GetOrCreateExportFolder(string destinationFolder, IMediaBaseModelRoot rootModel)
		{
			// The folder name depends only on the patient key, so two studies of one patient share
			// a folder.
			var patientNr = $"RescueExport_PatientNr_{rootModel.Patient.Key}";
			var exportFolder = Path.Combine(destinationFolder, patientNr);

			if (!Directory.Exists(exportFolder)) {
				Directory.CreateDirectory(exportFolder);
			}

			return exportFolder;
		}

		/// <summary>
		///     From the given collection, instantiate all models so their <see cref="IMediaBaseModel.MediaDescriptor" /> gets
		///     populated.
		///     After populating the descriptor, convert all volumes and images as DICOM files and write them to the target path.
		/// </summary>
		private void LoadAndWriteFiles(IReadOnlyCollection<IMediaBaseModel> mediaToWrite, string exportPath)
		{
			if (!mediaToWrite.Any()) {
				return;
			}

			foreach (var model in mediaToWrite) {
				// Load must come before the id is built, because it fills MediaDescriptor, which
				// supplies the category.
				model.Load();

				using var ms = BuildDicomStream(model);

				// The id is padded to nine digits, so id 42 with category X becomes
				// "000000042_X.dcm".
				var id = $"{model.Id:D9}_{model.MediaDescriptor.Category}.dcm";

				// CreateNew throws IOException if the file already exists, so an earlier export in
				// the same folder stops the run instead of being overwritten.
				using var fs = new FileStream(Path.Combine(exportPath, id), FileMode.CreateNew, FileAccess.Write);

				ms.WriteTo(fs);
			}
		}

		/// <summary>
		///     Convert the given model to a DICOM (single/multiframe depending on it's type) <see cref="MemoryStream" />
		/// </summary>
		/// <param name="model"></param>
		private MemoryStream BuildDicomStream(IMediaBaseModel model)
		{
			switch (model) {
				case IVolumeModel volumeModel when volumeModel.VolumeFitsInContinuousBuffer():
					return _dicomMultiFrameSaver.BuildMultiFrameStreamFromVolume(volumeModel, true);
				case IVolumeModel:
					throw new NotImplementedException("Volume too big for rescue export!");
				case IRasterImageModel imageModel:
					return _dicomSingleFrameSaver.BuildSingleFrameStreamFromRasterImage(imageModel, true);
				default:
					throw new NotImplementedException("Unknown model type");
			}
		}
	}
}
