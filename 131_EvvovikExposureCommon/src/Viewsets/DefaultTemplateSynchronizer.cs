/*
 * Brings the built-in viewset template configuration, read from an embedded XML resource, into the
 * chunk store. On a thread obtained through StaThreadHelper.StaInvoke, each built-in template
 * whose descriptor name is not yet known gets a media descriptor, which is saved and given a
 * rendered PNG icon. If a stored configuration exists, it is merged: stored templates matching a
 * built-in name are replaced by the built-in version and marked as system templates, and the
 * stored settings are kept. The result is then saved.
 */
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Data.ChunkManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Data.Services.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Viewsets;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Windows;

namespace Evvovik.Exposure.Common.Viewsets
{
    public class DefaultTemplateSynchronizer
    {
        private readonly IChunkService _chunkService;
        private readonly IViewsetRenderer _viewsetRenderer;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;

        public void SynchronizeDefaultTemplates()
        {
            // StaInvoke hands the whole synchronization, including icon rendering, to an STA
            // thread.
            StaThreadHelper.StaInvoke(DoSynchronize);
        }

        private void DoSynchronize()
        {
            // The resource name is built from this class's namespace, so the XML must be embedded
            // under that namespace plus ".Resources". Moving the class to another namespace breaks
            // the lookup.
            var defaultConfig = Assembly.GetExecutingAssembly().GetManifestResourceStream(this.GetType().Namespace + ".Resources.ViewsetTemplateConfiguration.xml").ToViewsetTemplateConfig();
            // Descriptors are created from the built-in list before any merge, so each built-in
            // template has a descriptor even if the stored configuration later decides which
            // templates are saved.
            CreateMissingDescriptors(defaultConfig.Templates);
            
            // Without a stored configuration, the built-in one is saved unchanged and no
            // IsSystemTemplate flags are set on it.
            if (_chunkService.ViewsetTemplateConfigExists())
            {
                defaultConfig = MergeConfigs(defaultConfig);
            }
            
            _chunkService.SaveViewsetTemplateConfiguration(defaultConfig);
        }

        private void CreateMissingDescriptors(IEnumerable<ViewsetTemplateDto> viewsetTemplateDtos)
        {
            foreach (var viewsetTemplateDto in viewsetTemplateDtos)
            {
                var descriptor = _mediaBaseDescriptorManager.TryGetByLogicalName(viewsetTemplateDto.AssociatedMediaDescriptorName);
                // Only missing descriptors are created. An existing descriptor, including its
                // icon, is left as it is.
                if (descriptor == null)
                {
                    // Every localization entry becomes a MediaDescriptorLocalization.
                    // CultureInfo.GetCultureInfo throws for an unknown culture name, which stops
                    // the whole run.
                    descriptor = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(
                        viewsetTemplateDto.AssociatedMediaDescriptorName,
                        MediaCategory.Modality,
                        MediaClassification.RadiationMachine,
                        true,
                        true,
                        viewsetTemplateDto.DescriptorLocalizations.Select(
                            descriptorLocalizationDto =>
                            new MediaDescriptorLocalization(
                                CultureInfo.GetCultureInfo(descriptorLocalizationDto.Culture),
                                descriptorLocalizationDto.ShortName,
                                descriptorLocalizationDto.VerboseName))
                            .ToList(),
                        null,
                        string.Empty);

                    // The descriptor is saved first because UpdateIcon below addresses it by
                    // logical name.
                    _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(descriptor);

                    // A throwaway viewset carries only the template's total size and view boxes,
                    // so the icon shows the layout without real media.
                    var renderDummyVirtualMediaViewsetDto = new ViewsetDto()
                    {
                        AssociatedMediaDescriptorName = "__renderingDummyName",
                        TotalSize = viewsetTemplateDto.TotalSize,
                        ViewBoxes = viewsetTemplateDto.ViewBoxes
                    };
                    var renderedViewsetAbsoluteScale =
                        _viewsetRenderer.Render(renderDummyVirtualMediaViewsetDto, forceInvert: true,
                            trimmContent: false,
                            viewsetSize: ViewsetDefinitions.NormedScale);
                    byte[] thumbnailBytes = renderedViewsetAbsoluteScale.ToPngStream().ToArray();
                    _mediaBaseDescriptorManager.UpdateIcon(descriptor.LogicalName, thumbnailBytes);
                }
            }
        }
        private ViewsetTemplateConfiguration MergeConfigs(ViewsetTemplateConfiguration defaultConfig)
        {
            var existingConfig = _chunkService.LoadViewsetTemplateConfiguration();
            
            // SingleOrDefault yields null when no built-in template shares the name, and throws if
            // the built-in list has that name twice. For stored [A, B] and built-in [A, C], the
            // result is [A from built-in, system; B stored, not system]. C is not added because
            // the list is built from the stored templates.
            var containers = existingConfig.Templates.Select(x =>
                new ExistingDefaultTemplatePair
                {
                    ExistingTemplate = x,
                    DefaultTemplate =
                        defaultConfig.Templates.SingleOrDefault(s =>
                            s.AssociatedMediaDescriptorName == x.AssociatedMediaDescriptorName)
                }).Select(x => new SystemTemplateContainer()
            {
                IsSystemTemplate = x.DefaultTemplate != null,
                Template = x.DefaultTemplate ?? x.ExistingTemplate
            }).ToList();

            foreach (var container in containers)
            {
                // The flag is written onto the template object itself, so it travels with the
                // saved DTO. For system entries, that object is the one from the built-in
                // configuration.
                container.Template.IsSystemTemplate = container.IsSystemTemplate;
            }

            var mergedConfig = new ViewsetTemplateConfiguration();
            // The countdown, guidance image and sensor holder settings come from the stored
            // configuration, not the built-in one.
            mergedConfig.ExposureCountdownInSeconds = existingConfig.ExposureCountdownInSeconds;
            mergedConfig.ShowGuidanceImage = existingConfig.ShowGuidanceImage;
            mergedConfig.SensorHolderSystem = existingConfig.SensorHolderSystem;
            mergedConfig.Templates = containers.Select(x => x.Template).ToList();
            return mergedConfig;
        }
    }

    /// <summary>
    /// Pairs one stored template with the built-in template of the same descriptor name, or with
    /// null when there is none.
    /// </summary>
    class ExistingDefaultTemplatePair
    {
        private ViewsetTemplateDto _defaultTemplate;
        private ViewsetTemplateDto _existingTemplate;

        public ViewsetTemplateDto DefaultTemplate
        {
            get { return _defaultTemplate; }
            set
            {
                if (_defaultTemplate != value)
                {
                    _defaultTemplate = value;
                }
            }
        }

        public ViewsetTemplateDto ExistingTemplate
        {
            get { return _existingTemplate; }
            set
            {
                if (_existingTemplate != value)
                {
                    _existingTemplate = value;
                }
            }
        }
    }

    /// <summary>
    /// Holds the merge result for one stored template: the template to keep, and whether it came
    /// from the built-in set.
    /// </summary>
    class SystemTemplateContainer
    {
        private bool _isSystemTemplate;
        private ViewsetTemplateDto _template;

        public bool IsSystemTemplate
        {
            get { return _isSystemTemplate; }
            set
            {
                if (_isSystemTemplate != value)
                {
                    _isSystemTemplate = value;
                }
            }
        }

        public ViewsetTemplateDto Template
        {
            get { return _template; }
            set
            {
                if (_template != value)
                {
                    _template = value;
                }
            }
        }
    }
}
