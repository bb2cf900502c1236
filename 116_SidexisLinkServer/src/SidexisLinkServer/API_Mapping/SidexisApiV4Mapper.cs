/*
 * Converts patient and media results from the V4 API types into this server's response models, and
 * maps status codes for image requests. The media path runs each item through
 * IncludeMediaInfoInResult, which reduces its logical name to a known prefix via MaskLogicalName
 * and then applies the date and anatomic-region filters. Items that pass are converted and
 * counted, and the list is then cut to the requested page. The table of known logical names is
 * built into a static field on first use.
 */
namespace SidexisLinkServer.API_Mapping {
    #region

    using global::SidexisLinkServer.API_Types;

    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Net;

    using Evvovik.Api.AppServices.V4.Types.Media;
    using Evvovik.Api.AppServices.V4.Types.Patient;

    #endregion

    /// <summary>
    /// Filter and paging input for MapMediaListResponse. A CreationDateTime of DateTime.MinValue
    /// and a null or empty AnatomicRegions each mean no filter on that field. A PageSize of 0 or
    /// less returns every match.
    /// </summary>
    public class FilterDefinition {
        #region Public Properties

        public DateTime CreationDateTime { get; set; }

        public string AnatomicRegions { get; set; }

        public int PageSize { get; set; }

        public int PageIndex { get; set; }

        public string PreviewMode { get; set; }

        public bool IncludePreviewImages { get; set; }

        #endregion
    }

    public class SidexisApiV4Mapper {
        #region Static Fields

        /// <summary>
        /// Stays null until MaskLogicalName first needs it; after that it is kept for the lifetime
        /// of the process.
        /// </summary>
        private static List<string> _validLogicalNames;

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Copies patients one for one, in order. OverallCount is taken from the source rather than
        /// from the array length. Id is formatted with the "D" format string, and Sex is turned
        /// into its string form.
        /// </summary>
        public static GetPatientListResponse MapPatientListResponse(PatientList sidexisPatientList) {
            var response = new GetPatientListResponse {
                OverallCount = sidexisPatientList.OverallCount,
                Patients = new Patient[sidexisPatientList.Patients.Length]
            };

            for (var patientIndex = 0; patientIndex < sidexisPatientList.Patients.Length; patientIndex++) {
                var pi = sidexisPatientList.Patients[patientIndex];

                var patientInfo = new Patient {
                    FirstName = pi.FirstName,
                    LastName = pi.LastName,
                    BirthDate = pi.BirthDate,
                    Birthplace = pi.Birthplace,
                    CardId = pi.CardId,
                    EntryDate = pi.EntryDate,
                    Id = pi.Id.ToString("D"),
                    InsuranceNumber = pi.InsuranceNumber,
                    IsReadOnly = pi.IsReadOnly,
                    LastMediaDate = pi.LastMediaDate,
                    Sex = pi.Sex.ToString()
                };

                // AttendingDoctor stays null when the source has none.
                if (pi.AttendingDoctor != null) {
                    var doctor = new Doctor { FirstName = pi.AttendingDoctor.FirstName, LastName = pi.AttendingDoctor.LastName };
                    patientInfo.AttendingDoctor = doctor;
                }

                response.Patients[patientIndex] = patientInfo;
            }

            return response;
        }

        /// <summary>
        /// Filters first and pages afterwards, so OverallCount is the number of matches before
        /// paging, not the size of the page.
        /// </summary>
        public static GetMediaInfoListResponse MapMediaListResponse(List<Evvovik.Api.AppServices.V4.Types.Media.MediaInfo> mediaInfos, FilterDefinition filters) {
            var response = new GetMediaInfoListResponse { MediaInfos = new List<API_Types.MediaInfo>() };

            for (var mediaIndex = 0; mediaIndex < mediaInfos.Count; mediaIndex++) {
                string logicalName;

                if (IncludeMediaInfoInResult(mediaInfos[mediaIndex], filters.CreationDateTime, filters.AnatomicRegions, out logicalName)) {
                    // The public Id joins the source Id ("D" format) and ContainerHash with an
                    // underscore. Descriptor carries the masked logical name, not the source one.
                    var mediaInfo = new API_Types.MediaInfo {
                        Id = string.Format("{0}_{1}", mediaInfos[mediaIndex].Id.ToString("D"), mediaInfos[mediaIndex].ContainerHash),
                        AnatomicRegions = mediaInfos[mediaIndex].AnatomicRegions,
                        CreationTimeStamp = mediaInfos[mediaIndex].CreationTimeStamp,
                        Descriptor = ConvertDescriptor(mediaInfos[mediaIndex].Descriptor, logicalName),
                        Findings = ConvertFinding(mediaInfos[mediaIndex].Findings),
                        IsXRay = mediaInfos[mediaIndex].IsXRay,
                        Name = mediaInfos[mediaIndex].Name,
                        ImageNumber = mediaInfos[mediaIndex].ImageNumber
                    };

                    // PreviewUri stays null unless previews are requested.
                    if (filters.IncludePreviewImages) {
                        mediaInfo.PreviewUri = mediaInfos[mediaIndex].PreviewImageUrl;
                    }

                    response.MediaInfos.Add(mediaInfo);
                }
            }

            response.OverallCount = response.MediaInfos.Count;
            if (filters.PageSize > 0) {
                // Paging starts at index 0. With 25 matches and PageSize 10, PageIndex 2 starts at
                // 20, and size = 25 - 20 = 5, so five items are returned. PageIndex 3 starts at 30
                // > 25 and empties the list. A negative PageIndex makes GetRange throw.
                if ((filters.PageIndex * filters.PageSize) > response.MediaInfos.Count) {
                    response.MediaInfos.Clear();
                    return response;
                }

                var size = response.MediaInfos.Count - (filters.PageIndex * filters.PageSize);

                if (size > filters.PageSize) {
                    response.MediaInfos = response.MediaInfos.GetRange(filters.PageIndex * filters.PageSize, filters.PageSize);
                } else {
                    response.MediaInfos = response.MediaInfos.GetRange(filters.PageIndex * filters.PageSize, size);
                }
            }

            return response;
        }

        /// <summary>
        /// Builds one Finding per source entry, in the same order, copying title, regions and
        /// timestamp.
        /// </summary>
        public static Finding[] ConvertFinding(FindingInfo[] findingInfos) {
            var findings = new Finding[findingInfos.Length];

            for (var i = 0; i < findingInfos.Length; i++) {
                var finding = new Finding {
                    AnatomicRegions = findingInfos[i].AnatomicRegions,
                    CreationTimeStamp = findingInfos[i].CreationTimeStamp,
                    Title = findingInfos[i].Title
                };

                findings[i] = finding;
            }

            return findings;
        }

        /// <summary>
        /// Only ClassicTakeType comes from the source descriptor; the logical name is supplied by
        /// the caller.
        /// </summary>
        public static MediaDescriptor ConvertDescriptor(DescriptorInfo descriptorInfo, string logicalNameToUse) {
            return new MediaDescriptor { LogicalName = logicalNameToUse, ClassicTakeType = descriptorInfo.ClassicTakeType };
        }

        /// <summary>
        /// Reduces source codes to three values. BadRequest and UnsupportedMediaType become
        /// BadRequest, OK passes through, and every other code becomes NotFound.
        /// </summary>
        public static HttpStatusCode MapGetImageResponse(HttpStatusCode codeFromSidexis) {
            if (codeFromSidexis == HttpStatusCode.BadRequest || codeFromSidexis == HttpStatusCode.UnsupportedMediaType) {
                return HttpStatusCode.BadRequest;
            }
            if (codeFromSidexis == HttpStatusCode.OK) {
                return codeFromSidexis;
            }
            return HttpStatusCode.NotFound;
        }
        #endregion

        #region Methods

        /// <summary>
        /// Returns the longest known name that is a prefix of the source name. For
        /// XRay2D.Extraoral.Panorama, the names XRay2D, XRay2D.Extraoral and
        /// XRay2D.Extraoral.Panorama all match, and the last one wins. No match gives an empty
        /// string, which makes the caller drop the item.
        /// </summary>
        private static string MaskLogicalName(string sidexisLogicalName) {
            if (_validLogicalNames == null) {
                BuildListOfValidLogicalNames();
            }

            var longestLogicalName = string.Empty;

            if (_validLogicalNames != null) {
                foreach (var logicalName in _validLogicalNames) {
                    if (sidexisLogicalName.StartsWith(logicalName) && logicalName.Length > longestLogicalName.Length) {
                        longestLogicalName = logicalName;
                    }
                }
            }

            if (string.IsNullOrEmpty(longestLogicalName)) {
                return string.Empty;
            }

            var result = sidexisLogicalName.Substring(0, longestLogicalName.Length);

            // backward compatibility
            if (result.ToUpperInvariant().CompareTo(LogicalNames.XRay3DMainVolume.ToUpperInvariant()) == 0) {
                // A source name whose longest known prefix is XRay3D.MainVolume is reported as
                // XRay3D.Volume.
                result = LogicalNames.XRay3DVolume;
            }

            return result;
        }

        /// <summary>
        /// Order is irrelevant, because MaskLogicalName keeps the longest match. A media item
        /// passes only if one of these is a prefix of its logical name.
        /// </summary>
        private static void BuildListOfValidLogicalNames() {
            _validLogicalNames = new List<string> {
                                         LogicalNames.Image2D,
                                         LogicalNames.Image2DColorPhoto,
                                         LogicalNames.ViewsetXRay2DIntraoral,
                                         LogicalNames.XRay2D,
                                         LogicalNames.XRay2DIntraoral,
                                         LogicalNames.XRay2DExtraoral,
                                         LogicalNames.XRay2DExtraoralCeph,
                                         LogicalNames.XRay2DExtraoralPanorama,
                                         LogicalNames.XRay2DExtraoralTransversal,
                                         LogicalNames.XRay3DVolume,
                                         LogicalNames.XRay3DProjection,
                                         LogicalNames.FSProjection,
                                         LogicalNames.XRay3DMainVolume
                                     };
        }

        /// <summary>
        /// Checks in stages. An unknown logical name always excludes the item. With neither filter
        /// set, every known item is included. When both filters are set, both must pass. The out
        /// name is assigned even when the item is excluded.
        /// </summary>
        private static bool IncludeMediaInfoInResult(Evvovik.Api.AppServices.V4.Types.Media.MediaInfo mediaInfo, DateTime creationDateFilter, string anatomicRegionsFilter, out string logicalName) {
            logicalName = MaskLogicalName(mediaInfo.Descriptor.LogicalName);

            if (string.IsNullOrEmpty(logicalName)) {
                return false;
            }

            if (creationDateFilter == DateTime.MinValue && string.IsNullOrEmpty(anatomicRegionsFilter)) {
                return true;
            }

            if (creationDateFilter != DateTime.MinValue) {
                // Only the Date parts are compared, so any time on the same day matches. Neither
                // value is converted between time zones first.
                if (mediaInfo.CreationTimeStamp.Date.CompareTo(creationDateFilter.Date) != 0) {
                    return false;
                }
            }

            if (string.IsNullOrEmpty(anatomicRegionsFilter)) {
                return true;
            }

            // The filter is a pipe-separated list, and any exact, case-sensitive overlap includes
            // the item: "Maxilla|Mandible" keeps an item whose regions are [Mandible].
            var requestedRegions = anatomicRegionsFilter.Split('|');
            var commonRegions = mediaInfo.AnatomicRegions.Intersect(requestedRegions).ToArray();

            return commonRegions.Length > 0;
        }

        #endregion
    }
}
