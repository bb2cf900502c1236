/*
 * Connects the viewset template editor UI to the viewset, media descriptor, image and station
 * configuration services. The two Register methods add the editor and shortcut tool tabs, but only
 * when the REST role is Client. LoadEditorTemplates turns stored templates into view models.
 * SaveEditorTemplates turns them back into DTOs. For each modified view model it writes the media
 * descriptor, renders a PNG preview icon, clears the icon caches and reloads the icon, then saves
 * the whole template configuration. Shortcut settings are kept as station-specific configuration,
 * and GenerateTemplateId probes formatted ids until one has no descriptor.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.SiteManagement.Contracts;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Shell.Contracts.ToolsArea;
using VelnoLin.Tools.Configuration;
using VelnoLin.Tools.Configuration.Contracts;
using VelnoLin.Tools.Extensions.Events;
using VelnoLin.Tools.Extensions.Events.Contracts;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Threading.Contracts;
using Evvovik.Exposure.Client.Viewsets.Editor.Views;
using Evvovik.Exposure.Common.Viewsets.Interfaces;
using Evvovik.Exposure.Resources.Properties;
using Evvovik.Sidexis.Business.Common.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Exposure;
using static Evvovik.Sidexis.Business.Common.Contracts.Events.ConfigurationSaveEvents;
using Evvovik.Sidexis.Business.Common.Contracts.ToolsArea;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.Viewsets;

namespace Evvovik.Exposure.Client.Viewsets
{
    using Resources = Evvovik.Exposure.Resources.Properties.Resources;

    /// <summary>
    ///     Service to connect accesses from the viewset template editor to the viewset services
    /// </summary>
    public sealed class ViewsetEditorAdapter
    {
        private readonly IToolsAreaRegistrar _toolsManager;
        private readonly IViewsetQueryService _viewsetQueryService;
        private readonly IViewsetTemplateService _viewsetTemplateService;
        private readonly ISiteManager _siteManager;
        /// <summary>
        /// View factories handed to the tools registrar in the Register methods; the adapter itself
        /// never calls them.
        /// </summary>
        private readonly Func<EditorView> _editorViewFunc;
        private readonly Func<ShortcutDefinitionView> _shortcutViewFunc;
        private readonly IViewsetRenderer _viewsetRenderer;
        private readonly IMediaDescriptorNameResolver _mediaDescriptorNameResolver;
        private readonly IMediaBaseDescriptorManager _mediaBaseDescriptorManager;
        private readonly IImageRepository _imageRepository;
        private readonly IImageRepoCacheController _imageRepoCacheController;
        private readonly IUIDispatcherContext _dispatcherContext;
        private readonly IOwsCategorizedConfiguration _owsConfiguration;
        private readonly IOwsEventAggregator _eventAggregator;

        /// <summary>
        ///     Constructs the service by injecting the required services
        /// </summary>
        /// <param name="toolsManager">Tools manager interface</param>
        /// <param name="viewsetQueryService">Viewset query service</param>
        /// <param name="viewsetTemplateService">Viewset template service</param>
        /// <param name="siteManager">Site manager</param>
        /// <param name="editorViewFunc">editor view</param>
        /// <param name="shortcutViewFunc">shortcut view</param>
        /// <param name="viewsetRenderer">renderer</param>
        /// <param name="mediaDescriptorNameResolver">Will be used to get a media model for a media descriptor name</param>
        /// <param name="mediaBaseDescriptorManager">Will be used to get a media classification model by its unique descriptor name</param>
        /// <param name="imageRepository">An <see cref="IImageRepository" /> instance</param>
        /// <param name="imageRepoCacheController">An <see cref="IImageRepoCacheController" /> instance</param>
        /// <param name="dispatcherContext">An <see cref="IUIDispatcherContext" /> instance</param>
        /// <param name="owsConfiguration">Container of station specific configurations</param>
        /// <param name="eventAggregator">Will be used to publish a <see cref="IOTemplateConfigSavedEvent" />.</param>
        public ViewsetEditorAdapter(
            IToolsAreaRegistrar toolsManager,
            IViewsetQueryService viewsetQueryService,
            IViewsetTemplateService viewsetTemplateService,
            ISiteManager siteManager,
            Func<EditorView> editorViewFunc, 
            Func<ShortcutDefinitionView> shortcutViewFunc, 
            IViewsetRenderer viewsetRenderer,
            IMediaDescriptorNameResolver mediaDescriptorNameResolver,
            IMediaBaseDescriptorManager mediaBaseDescriptorManager,
            IImageRepository imageRepository,
            IImageRepoCacheController imageRepoCacheController,
            IUIDispatcherContext dispatcherContext,
            IOwsCategorizedConfiguration owsConfiguration, 
            IOwsEventAggregator eventAggregator)
            {
                _toolsManager = toolsManager;
                _viewsetQueryService = viewsetQueryService;
                _viewsetTemplateService = viewsetTemplateService;
            _siteManager = siteManager;
            _editorViewFunc = editorViewFunc;
            _shortcutViewFunc = shortcutViewFunc;
            _viewsetRenderer = viewsetRenderer;
			_mediaDescriptorNameResolver = mediaDescriptorNameResolver;
			_mediaBaseDescriptorManager = mediaBaseDescriptorManager;
			_imageRepository = imageRepository;
			_imageRepoCacheController = imageRepoCacheController;
            _dispatcherContext = dispatcherContext;
            _owsConfiguration = owsConfiguration;
            _eventAggregator = eventAggregator;
        }

        /// <summary>
        ///     Adds a tools tab to edit viewset templates
        /// </summary>
        public void RegisterTemplateEditor()
        {
            // Any role other than Client returns here, so that station gets neither the section
            // nor the editor tab.
            if (RestRoleProvider.Role != OwsRestRole.OwsRestRoles.Client)
                return;

            // Copies the site's FDI dental chart flag into the static SettingsAdapter; this
            // happens only in this method, not in RegisterShortcutEditor.
            SettingsAdapter.IsDentalChartFdi = _siteManager.IsDentalChartFDI;

            // The section is registered before the tool that names its key, so the tool has a
            // section to be placed in.
            _toolsManager.RegisterSection(
                new ToolSectionInfo(SystemToolsSections.ExposureToolsSectionKey, Resources.ExposureSettingsSectionName, null));
            // Closing and the close check are passed on to the view instance that the tools area
            // holds.
            _toolsManager.RegisterTool(
                new ToolInfo<EditorView>(
                    "Exposure.ViewsetTemplateEditor",
                    SystemToolsSections.ExposureToolsSectionKey,
                    Resources.ViewsetTemplateEditorTitle,
                    _editorViewFunc,
                    v => v.Close(),
                    v => v.CanClose(),
                    order: SettingsAdapter.OrderHintTools));
        }

        /// <summary>
        ///     Adds a tools tab to edit viewset template shortcuts
        /// </summary>
        public void RegisterShortcutEditor()
        {
            if (RestRoleProvider.Role != OwsRestRole.OwsRestRoles.Client)
                return;

            // Registers into the exposure section without registering it; that section is
            // registered only in RegisterTemplateEditor.
            _toolsManager.RegisterTool(
                new ToolInfo<ShortcutDefinitionView>(
                    "Exposure.ViewsetTemplateEditor",
                    SystemToolsSections.ExposureToolsSectionKey,
                    Resources.ViewsetShortcutTitle,
                    _shortcutViewFunc,
                    v => v.Close(),
                    v => v.CanClose(),
                    order: SettingsAdapter.OrderHintTools));
        }

        /// <summary>
        ///     Returns a list of all view templates configured in the system xml
        /// </summary>
        /// <returns>List of view templates</returns>
        public IEnumerable<ITemplateViewModel> LoadEditorTemplates()
        {
            // Only templates whose descriptor name starts with TemplateType (case-sensitive,
            // ordinal) are kept. The Where and Select are deferred, so TransformTemplate runs
            // again each time the caller enumerates the result.
            return _viewsetQueryService
                .GetAllViewsetTemplates()
                .Where(item => item.AssociatedMediaDescriptorName.StartsWith(SettingsAdapter.TemplateType, StringComparison.Ordinal))
                .Select(item => item.TransformTemplate(_mediaDescriptorNameResolver, _mediaBaseDescriptorManager, _imageRepository, _dispatcherContext));
        }

        /// <summary>
        /// Called to save a favorit modality into config
        /// </summary>
        /// <param name="template">saving template</param>
        /// <param name="device">device the shortcut belongs to</param>
        public void SaveShortcut(ITemplateViewModel template, IDeviceModelWithVersion device)
        {
            // The shortcut records the device uid together with both the display name and the
            // logical descriptor name of the template.
            var shortcutConfig = new ShortcutConfiguration { DeviceUid = device.Uid, TemplateName = template.Name, TemplateLogicalName = template.AssociatedMediaDescriptorName };

            _owsConfiguration.StoreStationSpecificConfigurationFor(shortcutConfig);
            // Published after the store, so listeners that reload the configuration on this event
            // see the new values.
            _eventAggregator.GetEvent<IOTemplateConfigSavedEvent>().Publish(shortcutConfig);
        }

        /// <summary>
        /// Resets the viewset template shortcut.
        /// </summary>
        public void ResetShortcut()
        {
            // Overwrites the stored shortcut with a default instance; unlike SaveShortcut, no
            // saved event is published.
            _owsConfiguration.StoreStationSpecificConfigurationFor(new ShortcutConfiguration());
        }

        /// <summary>
        ///     Returns the viewset template shortcut configuration
        /// </summary>
        /// <returns>An instance of <see cref="ShortcutConfiguration" />.</returns>
        public ShortcutConfiguration LoadShortcut()
        {
            return _owsConfiguration.LoadStationSpecificConfigurationFor<ShortcutConfiguration>();
        }

        /// <summary>
        ///     Saves the view templates, uses UI classes as parameters to store the viewset templateInfos
        /// </summary>
        public void SaveEditorTemplates(IEnumerable<ITemplateViewModel> templates)
        {
            // Materialized once so the lookup, the save and the flag reset all work on the same
            // view model instances and the source is enumerated only once.
            var listOfTemplates = templates.ToList();

            var convertedTemplates = listOfTemplates.Select(ClientViewsetExtensions.TransformTemplateBack).ToList();

            convertedTemplates.ForEach(item =>
            {
                // Each DTO is matched back to its view model. Unmodified ones are skipped, and
                // modified ones get their descriptor and icon refreshed before the configuration
                // is saved.
                UpdateTemplateDto(listOfTemplates, item);
            });

            // All converted templates are passed on, including those whose view models were not
            // modified.
            _viewsetTemplateService.SaveTemplateConfiguration(convertedTemplates);

            foreach (var template in listOfTemplates)
            {
                // Flags are cleared only after the save returns; if any earlier step throws, the
                // view models stay marked as modified.
                template.ResetModifiedFlags();
            }
        }

        /// <summary>
        ///     Creates a new template id based on the given start value and the existing templates
        /// </summary>
        /// <param name="startId">First id value to start with</param>
        /// <returns>A formatted id</returns>
        public string GenerateTemplateId(int startId)
        {
            string id;
            IMediaBaseDescriptorModel descriptor;
            // Zero or negative start values are raised to 1, so the first probed id is never below
            // 1.
            int idNumber = startId <= 0 ? 1 : startId;

            do
            {
                id = string.Format(CultureInfo.InvariantCulture, SettingsAdapter.TemplateIdFormat, idNumber);

                // A non-null descriptor means the id is taken and the loop continues; the first id
                // with no descriptor ends it.
                descriptor = _mediaBaseDescriptorManager.TryGetByLogicalName(id);

                // The number is advanced after probing, so the returned id is the one formatted in
                // the last pass. Example: with startId 3, where ids 3 and 4 exist but 5 does not,
                // the probes are 3, 4 and 5, and the id formatted from 5 is returned.
                idNumber++;

            } while (descriptor != null);

            return id;
        }

        private static ITemplateViewModel GetAssociatedViewModel(IEnumerable<ITemplateViewModel> templateViewModels, ViewsetTemplateDto templateDto)
        {
            // Single throws if no view model, or more than one, has the DTO's descriptor name.
            return templateViewModels.Single(item => item.AssociatedMediaDescriptorName == templateDto.AssociatedMediaDescriptorName);
        }

        private void UpdateTemplateDto(IEnumerable<ITemplateViewModel> templates, ViewsetTemplateDto templateDto)
        {
            var templateViewModel = GetAssociatedViewModel(templates, templateDto);

            // Unmodified templates keep their existing descriptor and icon untouched.
            if (templateViewModel.IsViewsetModified == false)
            {
                return;
            }

            //store template
            var mediaModel = CreateOrUpdateMediaBaseDescriptorModel(templateViewModel, false);
            // The descriptor is created or updated with executeRecursive set to false, then
            // persisted before its icon is replaced.
            _mediaBaseDescriptorManager.SaveMediaBaseDescriptorModel(mediaModel);

            // The preview is rendered from the converted DTO, not from the view model, and stored
            // under the descriptor's logical name.
            _mediaBaseDescriptorManager.UpdateIcon(mediaModel.LogicalName, CreatePreviewIcon(templateDto));

            // Both the normal and the big cached icon are invalidated, so the following fetch
            // reads the new icon instead of a cached one.
            _imageRepoCacheController.InvalidateDescriptorIcon(mediaModel);
            _imageRepoCacheController.InvalidateBigDescriptorIcon(mediaModel);

            var image = _imageRepository.TryGetBigDescriptorIcon(mediaModel);
            // Freeze is called only when an image came back; a null result still sets the view
            // model's Icon to null.
            image?.Freeze();
            templateViewModel.Icon = image;
        }

        private IMediaBaseDescriptorModel CreateOrUpdateMediaBaseDescriptorModel(ITemplateViewModel templateViewModel, bool executeRecursive)
        {
            // Name and description are stored under the current UI culture only.
            var culture = new MediaDescriptorLocalization(CultureInfo.CurrentUICulture, templateViewModel.Name, templateViewModel.Description);

            var descriptor = _mediaBaseDescriptorManager.TryGetByLogicalName(templateViewModel.AssociatedMediaDescriptorName);

            if (descriptor == null)
            {
                // A missing descriptor is created with category CE, classification ViewsetTemplate
                // and the single localization built above.
                descriptor = _mediaBaseDescriptorManager.CreateMediaBaseDescriptorModel(templateViewModel.AssociatedMediaDescriptorName, MediaCategory.CE, MediaClassification.ViewsetTemplate,
                    false, true, new List<MediaDescriptorLocalization> { culture }, null, string.Empty, executeRecursive);
            }
            else
            {
                // An existing descriptor gets the current culture's name and description through
                // AddOrUpdateCulture instead of being recreated.
                descriptor.AddOrUpdateCulture(culture, executeRecursive);
            }

            return descriptor;
        }

        private byte[] CreatePreviewIcon(ViewsetTemplateDto templateDto)
        {
            // A throwaway viewset with a placeholder name carries only the template's total size
            // and view boxes, which is all the renderer needs for the preview.
            var viewset = new ViewsetDto {AssociatedMediaDescriptorName = "__renderingDummyName", TotalSize = templateDto.TotalSize, ViewBoxes = templateDto.ViewBoxes };
            // The thumbnail is rendered at ViewsetDefinitions.NormedScale and converted to a PNG
            // stream.
            var thumbnail = _viewsetRenderer.Render(viewset, true, false, ViewsetDefinitions.NormedScale);
            var previewStream = thumbnail.ToPngStream();

            // The PNG bytes become the icon data passed to UpdateIcon.
            return previewStream.ToArray();
        }
    }
}
