/*
 * Builds report data from media frames. GetPatient checks that the frames share one patient and
 * wraps that patient with the HIPAA configuration. CreateReportItem assembles an image item from
 * several parts: an optional finding list, a z-index, a title expanded from a format template, the
 * dose area product and the creation time of the frame's media root. Titles are built by scanning
 * the template character by character, resolving <NAME> tokens through ResolveVar and keeping a [
 * ... ] group only when a token inside it produced text. Region texts come from classic regions
 * converted with the site's dental chart setting.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.FindingManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Acquisition;
using VelnoLin.Business.MediaManagement.Contracts.Annotations;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Rendering;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.Model.AnatomicRegion;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Infrastructure.Core.Assertions;
using VelnoLin.Infrastructure.Core.Exceptions;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions;
using VelnoLin.Tools.Types;
using Evvovik.Reporting.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.PatientManagement;
using Evvovik.Sidexis.Business.Common.Contracts.MediaFrame;
using Evvovik.Sidexis.Business.Common.Contracts.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Reporting;

namespace Evvovik.Business.Reporting
{
    public class MediaFrameReportInfoProvider
    {
        private readonly IHipaaConfigurationGateway _hipaaConfiguration;
        /// <summary>
        /// Despite its name this field holds the media descriptor name resolver, used only for the
        /// TYPE title token.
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

        public ReportPatientInfo GetPatient(IEnumerable<IMediaFrameModel> frames, bool isPatientInfoAnonymized)
        {
            // The patient is read from every frame through MediaRoot.RootNode; an empty sequence
            // gives an empty array, so FirstOrDefault then passes null to ReportPatientInfo.
            var patients = frames.Select(frame => frame.MediaRoot.RootNode.Patient).ToArray();
            // Repeated patients are fine; only two or more distinct Guids fail, e.g. three frames
            // of patient A pass while frames of A and B throw.
            if (patients.Select(patientModel => patientModel.Guid).Distinct().Count() > 1)
            {
                throw new OwsAssertionFailedException("Multiple Patients are not allowed in one Workspace");
            }

            return new ReportPatientInfo(patients.FirstOrDefault(), isPatientInfoAnonymized, _hipaaConfiguration.GetHipaaConfiguration());
        }

        public ImageReportInfoItem CreateReportItem(IMediaFrameModel frame, ImageProvider imageProvider, string titleFormat, bool findings, IZIndexProvider zIndexProvider = null)
        {
            // Without a provider every item gets z-index 0.
            int zIndex = zIndexProvider != null ? zIndexProvider.GetZIndex(frame) : 0;
            // BuildFindings is an iterator, so this call does not query the finding manager yet;
            // the query runs when the sequence is enumerated.
            var reportInfoItem = new ImageReportInfoItem(findings? BuildFindings(frame) : Enumerable.Empty<FindingItem>(), zIndex)
            {
                Title = GetImageTitle(frame, titleFormat)
            };
            // The nested GetValueOrDefault calls fall back to null when the root or its general
            // acquisition info is missing; this reads ImageAreaDoseProduct, while the DAP title
            // token reads EffectiveDap.
            reportInfoItem.DoseAreaProduct = frame.MediaRoot.GetValueOrDefault(mediaBaseModel => mediaBaseModel.AcquisitionInfo.General.GetValueOrDefault(generalAcquisitionInfo => generalAcquisitionInfo.ImageAreaDoseProduct, default(double?)), default(double?));
            reportInfoItem.ExaminationDate = frame.MediaRoot.GetValueOrDefault(mediaBaseModel => mediaBaseModel.CreationTimeStamp, default(DateTime));

            reportInfoItem.ImageProvider = imageProvider;

            return reportInfoItem;
        }

        private IEnumerable<FindingItem> BuildFindings(IMediaFrameModel frame)
        {
            var findings = _findingManager.GetFindingsOfMedia(frame.MediaRoot);

            foreach (var finding in findings)
            {
                yield return new FindingItem
                {
                    RegionList = string.Join(" ", GetLocalizedRegions(ClassicRegionCollection.SafeBuild(finding.ClassicRegions))),
                    FindingText = finding.Description
                };
            }
        }

        /// <summary>
        /// Example: format "&lt;TITLE&gt; [(&lt;REGION&gt;)]" with title "Pano" and region 11 gives
        /// "Pano (11)"; with no region the REGION token is empty, the group is dropped and the
        /// result is "Pano ". Groups do not nest, since a second '[' discards the buffered group
        /// text.
        /// </summary>
        private string GetImageTitle(IMediaFrameModel mediaFrameModel, string format)
        {
            bool readVarMode = false;
            bool imageAnnotationMode = false;

            string resultingString = "";
            string resultingStringAnnotation = "";
            string currentString = "";

            bool foundImageAnnotation = false;

            foreach (char c in format)
            {
                // A '<' starts a token and clears the name buffer, even if a previous '<' was
                // never closed.
                if (c == '<')
                {
                    readVarMode = true;
                    currentString = "";
                }
                else if (c == '>')
                {
                    readVarMode = false;
                    // look up the variable identifier
                    string resolvedVarValue = ResolveVar(mediaFrameModel, currentString);
                    // Null or empty values add nothing and also leave an enclosing group unmarked.
                    if (!string.IsNullOrEmpty(resolvedVarValue))
                    {
                        if (imageAnnotationMode)
                        {
                            foundImageAnnotation = true;
                            resultingStringAnnotation += resolvedVarValue;
                        }
                        else
                        {
                            resultingString += resolvedVarValue;
                        }
                    }
                }
                else if (c == '[')
                {
                    // Text of the group is buffered here and only added at ']' if at least one
                    // token inside resolved to non-empty text.
                    imageAnnotationMode = true;
                    resultingStringAnnotation = "";
                    foundImageAnnotation = false;
                }
                else if (c == ']')
                {
                    imageAnnotationMode = false;
                    // If the format ends before ']', the buffered group text is discarded.
                    if (foundImageAnnotation)
                    {
                        resultingString += resultingStringAnnotation;
                    }
                }
                else if (readVarMode)
                {
                    // Token mode is checked before group mode, so a token name inside a group goes
                    // to the name buffer rather than into the group text.
                    currentString += c.ToString();
                }
                else if (imageAnnotationMode)
                {
                    resultingStringAnnotation += c.ToString();
                }
                else
                {
                    resultingString += c.ToString();
                }
            }

            return resultingString;
        }

        private string ResolveVar(IMediaFrameModel model, string name)
        {
            switch (name)
            {
                case "DAP":
                    {
                        // A missing value yields an empty string, which also makes an enclosing [
                        // ] group drop; e.g. 0.25 becomes 25 before formatting with the localized
                        // template.
                        double? doseAreaProduct = model.GetValueOrDefault(mediaFrameModel => mediaFrameModel.MediaRoot.EffectiveDap, default(double?));
                        string doseAreaProductString = string.Empty;

                        if (doseAreaProduct.HasValue)

                        {
                            // convert to cGy*cm*cm
                            var doseAreaProductFinal = doseAreaProduct.Value * 100;
                            doseAreaProductString = string.Format(CultureInfo.CurrentUICulture, Resources.Template_DoseAreaProduct, doseAreaProductFinal);
                        }

                        return doseAreaProductString;
                    }
                case "TITLE":
                    {
                        // A null title is treated like an unresolved token.
                        return model.GetValueOrDefault(mediaFrameModel => mediaFrameModel.Title, (string)null);
                    }
                case "DATETIME":
                    {
                        // A missing root still formats default(DateTime), so this token never
                        // comes back empty and keeps its group.
                        return model.MediaRoot.GetValueOrDefault(mediaBaseModel => mediaBaseModel.CreationTimeStamp, default(DateTime))
                                .ToString(CultureInfo.CurrentCulture);
                    }
                case "TYPE":
                    {
                        return _hipaaConfigurationGateway.ShortName(model.MediaRoot.MediaDescriptor, null);
                    }
                case "VIEW":
                    {
                        // Only volume media get a view text; all others yield an empty string.
                        if (model.MediaRoot is VolumeModel)
                        {
                            return model.GetMFType().ToTextResource();
                        }
                        return "";
                    }
                case "REGION":
                    {
                        var regions = GetLocalizedRegions(model.MediaRoot.ClassicRegions).ToList();

                        // Example: regions 11 and 12 give "11,..."; no regions give an empty
                        // string.
                        if (regions.Count == 1)
                            return regions[0];
                        else if (regions.Count > 1)
                            return regions[0] + ",...";
                        else
                            return "";
                    }
            }

            // Unknown token names return null, so they disappear from the title.
            return null;
        }

        /// <summary>
        /// The site's FDI setting is passed through so tooth numbers follow the configured dental
        /// chart notation.
        /// </summary>
        private IEnumerable<string> GetLocalizedRegions(ClassicRegionCollection regions)
        {
            // The image report is not application generic, so it will allways be downcast to AnatomicRegion...
            return
                regions.ToAnatomicRegions(_siteManager.IsDentalChartFDI)
                       .Select(anatomicRegion => anatomicRegion.LocalizedToothNumber);
        }
    }
}
