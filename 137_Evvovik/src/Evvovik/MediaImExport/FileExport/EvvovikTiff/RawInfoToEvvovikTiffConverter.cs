/*
 * Turns a media item into the tag list and the fixed-layout supplemental block of an Evvovik TIFF.
 * The item's raw acquisition info goes to a gatherer picked by its runtime type, which yields one
 * XgAcquisitionData. BuildTags and BuildSupplementalData both read from that object. BuildTags
 * also adds children to its ExtensionTag before serializing it into the private tag. The anonymize
 * flag blanks patient and doctor fields, and the site configuration supplies the host computer
 * name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using VelnoLin.Business.MediaManagement.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Exposures;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.OrderManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Tools;
using VelnoLin.Tools.MediaFileIO;
using VelnoLin.Tools.MediaFileIO.Tiff;
using VelnoLin.Tools.Xml;
using Evvovik.MediaStorage;
using Evvovik.MediaStorage.RawInfo;
using static VelnoLin.Tools.MediaFileIO.XGSoftwareString;
using static VelnoLin.Tools.MediaFileIO.FreeImageReader;
using ConvertTools = Evvovik.MediaStorage.ConvertTools;
using Math = System.Math;

namespace Evvovik.MediaImExport.FileExport.EvvovikTiff
{
    public class RawInfoToEvvovikTiffConverter
    {
        private readonly IOwsCategorizedConfiguration _configuration;

        public RawInfoToEvvovikTiffConverter(
            IOwsCategorizedConfiguration configuration)
        {
            _configuration = configuration;
        }

        public EvvovikTiffRawInfo ConvertToEvvovikTiffRawInfo(IMediaBaseModel mediaBaseModel, bool anonymize, bool? lrMarkerPresent)
        {
            // A missing AcquisitionInfoSource passes null here, which falls through to the default
            // case and yields empty acquisition data.
            var gathered = GatherXgAcquisitionData(
                rawInfo: mediaBaseModel.AcquisitionInfoSource?.RawAcquisitionInfo,
                mediaBaseModel: mediaBaseModel,
                hasLrMarker: lrMarkerPresent);

            return new EvvovikTiffRawInfo(
                BuildTags(mediaBaseModel, anonymize, gathered),
                BuildSupplementalData(mediaBaseModel, anonymize, gathered),
                new byte[0]);
        }

        private static XgAcquisitionData GatherXgAcquisitionData(object rawInfo, object mediaBaseModel, bool? hasLrMarker)
        {
            // Any other type, including null, gets XgAcquisitionData.Empty(). Only the
            // AcquisitionInfoS42 gatherer needs the media model, which is cast back from object.
            switch (rawInfo)
            {
                case EvvovikTiffRawInfo evvovikTiffRawInfo:
                    return EvvovikTiffRawInfoGatherer.GatherXgAcquisitionData(evvovikTiffRawInfo, hasLrMarker);

                case DicomRawInfo dicomRawInfo:
                    return DicomRawInfoGatherer.GatherXgAcquisitionData(dicomRawInfo, hasLrMarker);

                case AcquisitionRawInfo acquisitionRawInfo:
                    return AcquisitionRawInfoGatherer.GatherXgAcquisitionData(acquisitionRawInfo, hasLrMarker);

                case AcquisitionInfoS42 acquisitionInfoS42:
                    return AcquisitionInfoS42Gatherer.GatherXgAcquisitionData(
                        acquisitionInfoS42,
                        (IMediaBaseModel)mediaBaseModel,
                        hasLrMarker);

                default:
                    return XgAcquisitionData.Empty();
            }
        }

        private static SupplementalData BuildSupplementalData(IMediaBaseModel mediaBaseModel, bool anonymize, XgAcquisitionData partsSupplementalDataParts)
        {
            var encoding = EncodingHelper.GetCurrentEncoding();

            var takeType = mediaBaseModel.GetEffectiveClassicTakeType(true);

            // Stays null when there is no patient or no attending doctor, and SzTreat is then all
            // zeros.
            string attendingDoctorLastName;
            if (mediaBaseModel.RootNode.Patient?.TryGetAttendingDoctor() is { } attendingDoctor)
            {
                attendingDoctorLastName = attendingDoctor.LastName;
            }
            else
            {
                attendingDoctorLastName = null;
            }

            var xRayParamString = partsSupplementalDataParts.XRayParams;
            var autoCorr = partsSupplementalDataParts.AutoCorr;

            // Every field is a byte array of fixed size. Text is encoded with the current encoding
            // and cut to fit with a trailing zero, and absent text gives a zeroed array of the
            // same size. The version is STF100 plus one NUL, seven bytes, and the header ends in
            // CR LF.
            var tiffSupplementalData = new SupplementalData
                                       {
                                           SzVersion = encoding.GetBytes(@"STF100" + '\0'),
                                           RgchReserved = new byte[32],
                                           UdwTakeID = 0,
                                           UdwIntID = 0,
                                           RgchHeadEnd = new byte[2] { 13, 10 },
                                           SzTreat = anonymize || string.IsNullOrWhiteSpace(attendingDoctorLastName) ? new byte[13] : CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(attendingDoctorLastName), 13),
                                           SzTakeType = CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(takeType), 5),
                                           SzXRayParam = string.IsNullOrWhiteSpace(xRayParamString) ? new byte[196] : CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(xRayParamString), 196),
                                           SzAutoCorr = string.IsNullOrWhiteSpace(autoCorr) ? new byte[96] : CreateLimitedZeroTerminatedBuffer(encoding.GetBytes(autoCorr), 96),
                                           SzExtID = new byte[21],
                                       };

            return tiffSupplementalData;
        }

        /// <summary>
        /// Returns exactly limit bytes holding at most limit - 1 bytes of source, so the last byte
        /// stays zero. For example, 6 bytes with limit 13 leave 7 zeros, while 20 bytes copy only
        /// 12. The limit counts bytes, so a multi-byte character can be cut, and limit must be at
        /// least 1 or the copy length turns negative.
        /// </summary>
        private static byte[] CreateLimitedZeroTerminatedBuffer(byte[] source, int limit)
        {
            var result = new byte[limit];
            var count = Math.Min(source.Length, limit - 1);
            Array.Copy(sourceArray: source, sourceIndex: 0, destinationArray: result, destinationIndex: 0, length: count);
            return result;
        }

        /// <summary>
        /// Tags use the standard TIFF numbers for their names, and ResolutionUnit 3 means
        /// centimetres in the TIFF standard. The private tag 65001 comes last, since it carries the
        /// extension XML that the steps before it complete.
        /// </summary>
        private List<FreeImageTiffTag> BuildTags(IMediaBaseModel mediaBaseModel, bool anonymize, XgAcquisitionData gathered)
        {
            var result = new List<FreeImageTiffTag>();

            AddTag(result, 296, "ResolutionUnit", "3");
            AddTag(result, 270, "ImageDescription", "    ");
            AddTag(result, 285, "PageName", string.Empty);

            var siteConfig = _configuration.LoadGlobalConfigurationFor<SiteConfigurationModel>();

            AddTag(result, 316, "HostComputer", siteConfig.Name);

            // Custom format giving the colon-separated date and time layout of the TIFF DateTime
            // tag.
            var dateTimeString = mediaBaseModel.CreationTimeStamp.ToString("yyyy:MM:dd HH:mm:ss");
            result.Add(new FreeImageTiffTag(306, "DateTime", FreeImageTiffTag.FI_TagType.FIDT_ASCII, dateTimeString));

            var orderModel = mediaBaseModel.TryGetOrderFromTree();
            // Only when not anonymizing are the patient name, birth date, indicating doctor and
            // NGResponsible written. Dose, request reason and pregnancy go out either way.
            if (!anonymize)
            {
                var patient = mediaBaseModel.RootNode.Patient;
                // Absent parts become empty, so a patient without a birth date gives Last@First@
                // and no patient at all gives @@.
                var documentName = $"{patient?.LastName}@{patient?.FirstName}@{patient?.BirthDate?.ToString("yyyy:MM:dd") ?? string.Empty}";
                AddTag(result, 269, "DocumentName", documentName);

                var indicatingDoctor = orderModel?.IndicatingDoctor?.FullName ?? string.Empty;
                AddTag(result, 315, "Artist", indicatingDoctor);
                // Artist is written even when empty, but NGResponsible only for a non-empty name.
                if (!string.IsNullOrEmpty(indicatingDoctor))
                {
                    gathered.ExtensionTag.Add(new XElement("NGResponsible",
                                              new XAttribute("data", indicatingDoctor)));
                }
            }

            // Gathered values win. A null Make falls back to Evvovik, and Model and Software
            // become empty.
            AddTag(result, 271, "Make", gathered.Make ?? @"Evvovik");
            AddTag(result, 272, "Model", gathered.Hw ?? string.Empty);
            AddTag(result, 305, "Software", gathered.Sw ?? string.Empty);

            // Dose values are always rebuilt from the current model. The EvvovikTiff gatherer
            // removes any copied NGDoseValues, so only one is ever written.
            var dose = ConvertTools.FillNgDoseValuesXml(mediaBaseModel, new XElement("DOSEVALUES"));
            gathered.ExtensionTag.Add(new XElement("NGDoseValues",
                                      new XAttribute("data", dose)));

            // Both extras need an order, and the reason is added only when it has visible text.
            if (orderModel != null)
            {
                var reason = orderModel.BuildXgReasonString(true);
                if (!string.IsNullOrWhiteSpace(reason))
                {
                    gathered.ExtensionTag.Add(new XElement("NGRequestReason",
                                                           new XAttribute("data", reason)));
                }

                if (orderModel.Patient.IsPatientPregnant)
                {
                    gathered.ExtensionTag.Add(new XElement("NGPregnant",
                                                           new XAttribute("data", "2")));
                }
            }
            
            // Serializes the element with every child added above, so any further extension must
            // be added before this line.
            var extensionTag = gathered.ExtensionTag.ToString();
            AddTag(result, 65001, "EvvovikPrivateTag", extensionTag);

            return result;
        }

        /// <summary>
        /// Every tag is written as ASCII.
        /// </summary>
        private static void AddTag(ICollection<FreeImageTiffTag> tiffTags, ushort tagId, string tagName, string tagValue)
        {
            tiffTags.Add(
                new FreeImageTiffTag(tagId, tagName, FreeImageTiffTag.FI_TagType.FIDT_ASCII, tagValue));
        }
    }
}
