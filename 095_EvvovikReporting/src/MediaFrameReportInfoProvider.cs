/*
 * Collects report data for media frames: one patient record shared by all frames, and per-frame
 * report items with title, dose area product, examination date, image provider and, if asked for,
 * findings. CreateReportItem builds the title by expanding a format string in GetImageTitle, which
 * calls ResolveVar for each placeholder. Findings and region text both go through
 * GetLocalizedRegions, which reads the site's tooth-numbering setting. The only state is the four
 * services passed to the constructor, kept in readonly fields.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.PatientManagement.Contracts.Configuration;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Reporting;
using ReportPatientInfo = Evvovik.Sidexis.Business.Common.Reporting.ReportPatientInfo;

namespace Evvovik.Reporting
{
    public class MediaFrameReportInfoProvider
    {
        private readonly IHipaaConfigurationGateway _hipaaConfiguration;

        /// <summary>
        /// Despite its name, this field holds the media descriptor name resolver; ResolveVar uses
        /// it only to produce the short type name for the TYPE placeholder.
        /// </summary>
        private readonly IMediaDescriptorNameResolver _hipaaConfigurationGateway;

        private readonly IFindingManager _findingManager;

        private readonly ISiteManager _siteManager;

        public MediaFrameReportInfoProvider(IHipaaConfigurationGateway hipaaConfiguration, IMediaDescriptorNameResolver hipaaConfigurationGateway, IFindingManager findingManager, ISiteManager siteManager)
        {
            _hipaaConfiguration = hipaaConfiguration;
            _hipaaConfigurationGateway = hipaaConfigurationGateway;
            _findingManager = findingManager;
            _siteManager = siteManager;
        }

        /// <summary>
        /// Reads the patient from each frame's root node and rejects a mix of patients by Guid. Two
        /// frames of the same patient give one distinct Guid and pass. With no frames,
        /// FirstOrDefault passes null into ReportPatientInfo.
        /// </summary>
        public ReportPatientInfo GetPatient(IEnumerable<IMediaFrameModel> frames, bool isPatientInfoAnonymized)
        {
            IPatientModel[] patientModels = frames.Select((IMediaFrameModel frame) => ((IMediaBaseModelRoot)frame.MediaRoot.RootNode).Patient).ToArray();
            if (patientModels.Select((IPatientModel patientModel) => patientModel.Guid).Distinct().Count() > 1)
            {
                throw new OwsAssertionFailedException("Multiple Patients are not allowed in one Workspace");
            }

            // The HIPAA configuration is fetched on every call and handed over together with the
            // anonymization flag.
            return new ReportPatientInfo(patientModels.FirstOrDefault(), isPatientInfoAnonymized, _hipaaConfiguration.GetHipaaConfiguration());
        }

        public ImageReportInfoItem CreateReportItem(IMediaFrameModel frame, ImageProvider imageProvider, string titleFormat, bool findings)
        {
            // BuildFindings is an iterator, so the finding manager is queried when the sequence is
            // enumerated, not when this line runs.
            IEnumerable<FindingItem> findingItems = (findings ? BuildFindings(frame) : Enumerable.Empty<FindingItem>());
            ImageReportInfoItem imageReportInfoItem = new ImageReportInfoItem(findingItems)
            {
                Title = GetImageTitle(frame, titleFormat),
                DoseAreaProduct = frame.MediaRoot.GetValueOrDefault((IMediaBaseModel mediaBaseModel) => mediaBaseModel.AcquisitionInfo.General.GetValueOrDefault((IGeneralAcquisitionInfo generalAcquisitionInfo) => generalAcquisitionInfo.ImageAreaDoseProduct)),
                ExaminationDate = frame.MediaRoot.GetValueOrDefault((IMediaBaseModel mediaBaseModel) => mediaBaseModel.CreationTimeStamp)
            };
            imageReportInfoItem.ImageProvider = imageProvider;
            return imageReportInfoItem;
        }

        /// <summary>
        /// Yields one item per finding of the frame's media, joining the finding's localized
        /// regions with single spaces.
        /// </summary>
        private IEnumerable<FindingItem> BuildFindings(IMediaFrameModel frame)
        {
            foreach (IFindingModel finding in _findingManager.GetFindingsOfMedia(frame.MediaRoot))
            {
                yield return new FindingItem
                {
                    RegionList = string.Join(" ", GetLocalizedRegions(finding.ClassicRegions)), 
                    FindingText = finding.Description
                };
            }
        }

        /// <summary>
        /// Expands a title format in one pass. Text inside &lt;NAME&gt; is resolved through
        /// ResolveVar. Text inside [ ] is an optional section, kept only if at least one
        /// placeholder inside it resolved to a non-empty value. All other characters are copied as
        /// they are. Example: "&lt;TITLE&gt;[ - &lt;VIEW&gt;]" for a frame titled Pano whose root
        /// is not a VolumeModel gives "Pano", because VIEW returns "" and the section is dropped.
        /// </summary>
        private string GetImageTitle(IMediaFrameModel mediaFrameModel, string format)
        {
            string text = "";
            // Buffer for the current optional section; it is appended to the result only when the
            // section closes.
            string text2 = "";
            bool flag = false;
            bool flag2 = false;
            bool flag3 = false;
            string text3 = "";
            string text4 = format;
            for (int i = 0; i < text4.Length; i++)
            {
                char c = text4[i];
                switch (c)
                {
                    case '<':
                        flag = true;
                        // A second '<' before '>' discards the name collected so far.
                        text3 = "";
                        continue;
                    case '>':
                        {
                            flag = false;
                            string text5 = ResolveVar(mediaFrameModel, text3);
                            // Unknown names return null and empty values are skipped, so neither
                            // adds text nor marks a section as filled.
                            if (!string.IsNullOrEmpty(text5))
                            {
                                if (flag2)
                                {
                                    flag3 = true;
                                    text2 += text5;
                                }
                                else
                                {
                                    text = text + text5;
                                }
                            }

                            continue;
                        }
                }

                // '[' and ']' are checked before the placeholder flag, so they act as section
                // markers even inside <...>. A new '[' restarts the section buffer, so sections
                // cannot nest.
                if (c == '[')
                {
                    flag2 = true;
                    text2 = "";
                    flag3 = false;
                }
                else if (c == ']')
                {
                    flag2 = false;
                    if (flag3)
                    {
                        text = text + text2;
                    }
                }
                else if (flag)
                {
                    text3 += c;
                }
                else if (flag2)
                {
                    text2 += c;
                }
                else
                {
                    text += c;
                }
            }

            return text;
        }

        /// <summary>
        /// Maps a placeholder name to display text for the frame. Known names return a string,
        /// possibly empty. Any other name returns null.
        /// </summary>
        private string ResolveVar(IMediaFrameModel model, string name)
        {
            double? num = null;
            string result = string.Empty;
            double num2 = default(double);
            DateTime value = default(DateTime);
            List<string> list = null;
            if (name == "DAP")
            {
                num = model.GetValueOrDefault((IMediaFrameModel mediaFrameModel) => mediaFrameModel.MediaRoot.EffectiveDap);
                if (num.HasValue)
                {
                    // The effective DAP is multiplied by 100 before formatting; for example 0.25
                    // becomes 25 in the resource template, formatted with the UI culture.
                    num2 = num.Value * 100.0;
                    result = string.Format(CultureInfo.CurrentUICulture, Resources.Template_DoseAreaProduct, num2);
                }

                return result;
            }

            if (name == "TITLE")
            {
                return model.GetValueOrDefault((IMediaFrameModel mediaFrameModel) => mediaFrameModel.Title);
            }

            if (name == "DATETIME")
            {
                value = model.MediaRoot.GetValueOrDefault((IMediaBaseModel mediaBaseModel) => mediaBaseModel.CreationTimeStamp);
                // Formatted with CurrentCulture, not the UI culture used for DAP. The result is
                // never empty, so a DATETIME placeholder always fills its section.
                return value.ToString(CultureInfo.CurrentCulture);
            }

            if (name == "TYPE")
            {
                return _hipaaConfigurationGateway.ShortName(model.MediaRoot.MediaDescriptor);
            }

            if (name == "VIEW")
            {
                // Only volume media have a view type; other media give "", which drops an
                // enclosing optional section.
                if (model.MediaRoot is VolumeModel)
                {
                    return model.GetMFType().ToTextResource();
                }

                return "";
            }

            if (name == "REGION")
            {
                list = GetLocalizedRegions(model.MediaRoot.ClassicRegions).ToList();
                // One region is shown as is. Several show the first followed by ",...". None give
                // "".
                if (list.Count == 1)
                {
                    return list[0];
                }

                if (list.Count > 1)
                {
                    return list[0] + ",...";
                }

                return "";
            }

            return null;
        }

        /// <summary>
        /// Converts the classic regions to anatomic regions, using the site's FDI setting to choose
        /// the tooth numbering, and returns each one's localized tooth number.
        /// </summary>
        private IEnumerable<string> GetLocalizedRegions(ClassicRegionCollection regions)
        {
            return ((IEnumerable<string>)regions).ToAnatomicRegions(_siteManager.IsDentalChartFDI).Select((IAnatomicRegion anatomicRegion) => anatomicRegion.LocalizedToothNumber);
        }
    }
}
