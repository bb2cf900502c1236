/*
 * Fills a DICOM writer with the SOP common, patient, general study and general series attributes
 * of one media object. CreateGeneralDicomModules is the entry point: it picks the SOP class from
 * the media classification and writes the instance UID, then runs the patient, study and series
 * helpers in that order. Every UID starts with the BaseUid prefix, then the patient key, then the
 * number of days between 1900-01-01 and the object's creation time stamp. Objects of the same
 * patient created on the same day therefore share a study UID. Series UIDs add a series number
 * derived from category and take type, and volumes also add the object id; UIDs are recomputed
 * from the model on each call rather than cached.
 */
using System;
using System.Windows.Media;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.UserManagement.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.Types;

namespace Evvovik.MediaStorage.Tools
{
    /// <summary>
    /// Holds no state; each method reads only the passed model and writes only to the passed
    /// DicomWriter.
    /// </summary>
    internal static class DicomModuleWriterGeneral
    {
        /// <summary>
        /// Writes the general dicom modules (SOP common, patient, study and series) of the given media object.
        /// </summary>
        /// <param name="dicomWriter">The handle of the dicom writer.</param>
        /// <param name="mediaBaseModel">The dicom's export source object</param>
        public static void CreateGeneralDicomModules(this DicomWriter dicomWriter, IMediaBaseModel mediaBaseModel)
        {
            // ReSharper disable StringLiteralTypo
            var sopClsId = mediaBaseModel.MediaDescriptor.Classification.GetDicomSopClassForForMediaClassification();
            // ReSharper restore StringLiteralTypo

            // SOP Class UID
            dicomWriter.SetStringValue(0x0008, 0x0016, sopClsId);

            // The UID that identifies this instance of the study; it is built from the
            // patient and the creation day of the media object.
            string studyInstanceUid = mediaBaseModel.StudyInstanceUid();

            // UID for an image; must be unique!
            string sopInstanceUid = studyInstanceUid + "." + mediaBaseModel.Id.ToString();

            // SOP Instance UID
            dicomWriter.SetStringValue(0x0008, 0x0018, sopInstanceUid);

            // The instance number is the id of the media object
            dicomWriter.DicomImaging.InstanceNumber = mediaBaseModel.Id.ToString();

            // The patient module is written only when the tree has a patient; otherwise those
            // writer fields keep whatever they held before.
            SetPatientModuleAttributes(dicomWriter, mediaBaseModel);

            // The study helper recomputes the same study UID used above, so the SOP instance UID
            // stays prefixed by the written Study Instance UID.
            dicomWriter.SetGeneralStudyModuleAttributes(mediaBaseModel);
            dicomWriter.SetGeneralSeriesModuleAttributes(mediaBaseModel);

            // Acquisition Context Sequence; written empty
            dicomWriter.InsertEmptyTag(0x0040, 0x0555);
        }

        /// <summary>
        /// Builds the patient name in DICOM person-name form, family name then given name separated
        /// by a caret.
        /// </summary>
        private static void SetPatientModuleAttributes(this DicomWriter dicomWriter, IMediaBaseModel model)
        {
            // The patient attributes

            var patient = model.RootNode.Patient;

            if (patient != null)
            {
                // C# concatenation treats a null name part as empty, so a missing first name
                // yields "LastName^".
                dicomWriter.DicomPatient.PatientsName = patient.LastName + "^" + patient.FirstName;
                // A null card id is replaced by an empty string, so Patient ID is written empty
                // rather than null.
                dicomWriter.DicomPatient.PatientID = patient.CardId ?? String.Empty;
                dicomWriter.DicomPatient.PatientsBirthDate = patient.BirthDate;
                // Birth date and birth time are both taken from the single BirthDate value.
                dicomWriter.DicomPatient.PatientsBirthTime = patient.BirthDate;
                dicomWriter.DicomPatient.PatientsSex = patient.Gender;
            }
        }

        /// <summary>
        /// Writes the study UID, ID, date and time, and the referring physician for the media
        /// object.
        /// </summary>
        private static void SetGeneralStudyModuleAttributes(this DicomWriter dicomWriter, IMediaBaseModel model)
        {
            var patient = model.RootNode.Patient;

            dicomWriter.DicomStudy.StudyInstanceUID = model.StudyInstanceUid();

            // The Study ID is the whole-day count since 1900-01-01, which is the same number as
            // the last component of the study UID. For example, a creation at 1900-01-11 10:00
            // gives 10 days and the ID "10"; TimeSpan.Days truncates the time of day.
            dicomWriter.DicomStudy.StudyID = (model.CreationTimeStamp - new DateTime(1900, 1, 1, 0, 0, 0)).Days.ToString();

            dicomWriter.DicomMediaInfo.StudyDate = model.CreationTimeStamp;
            dicomWriter.DicomMediaInfo.StudyTime = model.CreationTimeStamp;

            // The indicating doctor of the order found in the tree takes precedence. If there is
            // no order or no indicating doctor, the patient's attending doctor is used, but only
            // if it is an IUserModel; otherwise the `as` cast yields null.
            var indicatingDoctor = model.TryGetOrderFromTree()?.IndicatingDoctor ?? patient?.TryGetAttendingDoctor() as IUserModel;

            // DICOM person-name components are family^given^middle^prefix^suffix, so the middle
            // name and suffix stay empty and Degree fills the prefix slot.
            dicomWriter.DicomMediaInfo.ReferringPhysiciansName = indicatingDoctor != null
                ? indicatingDoctor.LastName + @"^" + indicatingDoctor.FirstName + @"^^" + indicatingDoctor.Degree + @"^"
                : string.Empty;

            // The accession number is always written empty.
            dicomWriter.DicomMediaInfo.AccessionNumber = String.Empty;
        }

        /// <summary>
        /// Writes modality, series UID and series number, then category-specific attributes, then
        /// the acquisition and content times.
        /// </summary>
        private static void SetGeneralSeriesModuleAttributes(this DicomWriter dicomWriter, IMediaBaseModel model)
        {
            // Type 1
            dicomWriter.SetStringValue(0x08, 0x60, model.MediaDescriptor.Classification.GetDicomModalityForMediaClassification());

            // The series UID is computed once here because volumes reuse it as the Frame of
            // Reference UID.
            var seriesInstanceUid = model.SeriesInstanceUid();

            // Type 1
            dicomWriter.SetStringValue(0x20, 0x0e, seriesInstanceUid);

            // Type 2
            dicomWriter.SetStringValue(0x20, 0x11, GetSeriesNumberFromDescriptor(model.MediaDescriptor));

            // Only volumes get patient position, presentation LUT, frame of reference and an empty
            // position reference indicator. Non-volume raster images whose default source is not
            // Bgr24 get the Presentation Intent Type instead; Bgr24 images and non-raster models
            // get neither.
            if (model.MediaDescriptor.Category == MediaCategory.Volume)
            {
                // Patient Position
                dicomWriter.SetStringValue(0x18, 0x5100, "HFS");

                // Presentation LUT Shape
                dicomWriter.SetStringValue(0x2050, 0x20, "IDENTITY");

                // Frame of Reference UID
                dicomWriter.SetStringValue(0x20, 0x52, seriesInstanceUid);

                // Position Reference Indicator
                dicomWriter.InsertEmptyTag(0x20, 0x1040);
            }
            else if (model is IRasterImageModel rasterImage && rasterImage.GetDefaultSourceInstance().RasterImage.Header.Format != PixelFormats.Bgr24)
            {
                // Presentation Intent Type
                dicomWriter.SetStringValue(0x08, 0x68, "FOR PRESENTATION");
            }

            // Type 3
            dicomWriter.DicomMediaInfo.AcquisitionDateTime = model.CreationTimeStamp;

            // Content date and time both come from the creation time stamp, like the acquisition
            // date-time above.
            dicomWriter.DicomMediaInfo.ContentDate = model.CreationTimeStamp;
            dicomWriter.DicomMediaInfo.ContentTime =  model.CreationTimeStamp;
        }

        /// <summary>
        /// Appends the series number to the study UID, and for volumes also the object id. For
        /// example, with patient key 42, 10 days and a volume of id 7, the result is
        /// "&lt;base&gt;.42.10.100.7". All volumes share series number 100, so the id is what
        /// separates their series.
        /// </summary>
        private static string SeriesInstanceUid(this IMediaBaseModel baseModel)
        {
            string studyInstanceUid = StudyInstanceUid(baseModel);

            string seriesInstanceUid = studyInstanceUid + "." + GetSeriesNumberFromDescriptor(baseModel.MediaDescriptor);

            // Each volume gets its own series
            if (baseModel.MediaDescriptor.Category == MediaCategory.Volume)
                return seriesInstanceUid + "." + baseModel.Id;

            return seriesInstanceUid;
        }

        /// <summary>
        /// Returns the fixed root followed by the fixed object class; study, series and instance
        /// UIDs all begin with this value.
        /// </summary>
        public static string BaseUid()
        {
            // UIDs are built from the organization root followed by the object class.
            string uidBase = "1.3.6.1.4.1.25790";
            string objectClass = "1.2";

            return uidBase + "." + objectClass;
        }

        /// <summary>
        /// Combines the base, the patient key and the day count of the creation time stamp.
        /// </summary>
        private static string StudyInstanceUid(this IMediaBaseModel baseModel)
        {
            System.TimeSpan existencetime = (baseModel.CreationTimeStamp - new DateTime(1900,1,1,0,0,0));
            int tim =  existencetime.Days;
            // Without a patient the key falls back to 0, so all patientless objects created on the
            // same day share one study UID.
            int patientKey = baseModel.RootNode.Patient?.Key ?? 0;

            return $"{BaseUid()}.{patientKey}.{tim}";
        }

        /// <summary>
        /// Maps a descriptor to a series number string; any case not matched below yields "0".
        /// </summary>
        private static string GetSeriesNumberFromDescriptor(IMediaBaseDescriptorModel descriptor)
        {
            string seriesNo;

            // ReSharper disable once SwitchStatementMissingSomeCases
            switch (descriptor.Category)
            {
                case MediaCategory.Image:
                    // Only the six take-type codes listed get series numbers 1 to 6; any other
                    // code on an image yields "0".
                    String takeType = ClassicTakeTypeHelper.GetType(descriptor.ClassicTakeType);

                    switch (takeType)
                    {
                        case "XI":
                            seriesNo = "1";
                            break;

                        case "XP":
                            seriesNo = "2";
                            break;

                        case "XC":
                            seriesNo = "3";
                            break;

                        case "XS":
                            seriesNo = "4";
                            break;

                        case "VI":
                            seriesNo = "5";
                            break;

                        case "VX":
                            seriesNo = "6";
                            break;

                        default:
                            seriesNo = "0";
                            break;
                    }

                    break;

                // Volumes always get "100" and videos "900", whatever their take type.
                case MediaCategory.Volume:
                    seriesNo = "100";
                    break;

                case MediaCategory.Video:
                    seriesNo = "900";
                    break;

                default:
                    seriesNo = "0";
                    break;
            }

            return seriesNo;
        }

        // ReSharper disable once CyclomaticComplexity
        private static string GetDicomModalityForMediaClassification(this MediaClassification classification)
        {
            // Maps a classification to a modality code. Unlisted classifications return an empty
            // string, which is then written as the Modality value.
            switch (classification)
            {
                case MediaClassification.XrayImage:
                case MediaClassification.CephalometricImage:
                case MediaClassification.CephalometricLateralImage:
                case MediaClassification.CephalometricPosteriorAnteriorImage:
                case MediaClassification.CarpusImage:
                case MediaClassification.TmjImage:
                case MediaClassification.SinusImage:
                case MediaClassification.SegmentedPanoramicImage:
                case MediaClassification.BitewingPanoramicImage:
                case MediaClassification.ChildPanoramicImage:
                case MediaClassification.TransversalImage:
                case MediaClassification.Scanogram:
                case MediaClassification.CephalometricAxialImage:
                case MediaClassification.VolumeImage:
                case MediaClassification.VolumeProjection:
                    return "DX";

                // Panoramic images get the PX modality, although their SOP class below is the same
                // as the DX group's.
                case MediaClassification.PanoramicImage: return "PX";

                case MediaClassification.Photo:
                case MediaClassification.IntraoralPhoto:
                case MediaClassification.ExtraoralPhoto:
                case MediaClassification.VideoFrame:
                case MediaClassification.IntraoralCameraImage:
                case MediaClassification.ScannedImage:
                case MediaClassification.ModelScan:
                    return "XC";

                case MediaClassification.IntraoralImage:
                case MediaClassification.BitewingImage:
                case MediaClassification.PeriapicalImage:
                case MediaClassification.OcclusalImage:
                    return "IO";

                default: return string.Empty;
            }
        }

        // ReSharper disable once CyclomaticComplexity
        private static string GetDicomSopClassForForMediaClassification(this MediaClassification classification)
        {
            // Maps a classification to a SOP Class UID. Volume classifications get the DX modality
            // above but the 3D craniofacial SOP class here. Unlisted classifications return an
            // empty string, which is written as the SOP Class UID.
            switch (classification)
            {
                // Digital X-Ray Image Storage - For Presentation
                case MediaClassification.XrayImage:
                case MediaClassification.PanoramicImage:
                case MediaClassification.CephalometricImage:
                case MediaClassification.CephalometricLateralImage:
                case MediaClassification.CephalometricPosteriorAnteriorImage:
                case MediaClassification.CarpusImage:
                case MediaClassification.TmjImage:
                case MediaClassification.SinusImage:
                case MediaClassification.SegmentedPanoramicImage:
                case MediaClassification.BitewingPanoramicImage:
                case MediaClassification.ChildPanoramicImage:
                case MediaClassification.TransversalImage:
                case MediaClassification.Scanogram:
                case MediaClassification.CephalometricAxialImage:
                    return "1.2.840.10008.5.1.4.1.1.1.1";

                // X-Ray 3D Craniofacial Image Storage
                case MediaClassification.VolumeImage:
                case MediaClassification.VolumeProjection:
                    return "1.2.840.10008.5.1.4.1.1.13.1.2";

                // VL Photographic Image Storage
                case MediaClassification.Photo:
                case MediaClassification.IntraoralPhoto:
                case MediaClassification.ExtraoralPhoto:
                case MediaClassification.VideoFrame:
                case MediaClassification.IntraoralCameraImage:
                case MediaClassification.ScannedImage:
                case MediaClassification.ModelScan:
                    return "1.2.840.10008.5.1.4.1.1.77.1.4";

                // Digital Intra-Oral X-Ray Image Storage - For Presentation
                case MediaClassification.IntraoralImage:
                case MediaClassification.BitewingImage:
                case MediaClassification.PeriapicalImage:
                case MediaClassification.OcclusalImage:
                    return "1.2.840.10008.5.1.4.1.1.1.3";

                default: return string.Empty;
            }
        }
    }
}
