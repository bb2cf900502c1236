using System;
using System.Collections.Generic;
using System.Linq;
using Evvovik.Business.Filters;
using Evvovik.Business.Import.Contracts;
using Evvovik.Sidexis.Business.Common.Contracts.Import;
using VelnoLin.Business.MediaManagement;
using VelnoLin.Business.MediaManagement.Contracts;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaBase;
using VelnoLin.Business.MediaManagement.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.MediaSession.WorkspaceSelection;
using VelnoLin.Business.MediaManagement.Registration;
using VelnoLin.Business.PatientManagement.Contracts;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Media;
using VelnoLin.Data.MediaManagement.Contracts;
using VelnoLin.Data.PatientManagement.Contracts;
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Base;
using VelnoLin.Tools.Extensions.Container;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools.Extensions.Query;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// Each test builds its own Records, so guids and keys never carry over between tests.
    /// </summary>
    public class MediaSummaryServicesTests
    {
        private const int PatientKey = 7;
        private static readonly Guid PatientGuid = Guid.NewGuid();

        /// <summary>
        /// A 3D scan with its volume, the volume's projection, a face scan registered to the volume with
        /// its projection and a plan; a 2D scan with its image, an image computed from it and an image
        /// still being stored; a report on its own.
        /// </summary>
        private sealed class Records
        {
            public readonly MediaBaseDto Scan3D, Volume, Projection, Surface, SurfaceProjection, Plan, Scan2D, Image, Computed, Incomplete, Report;

            public Records()
            {
                Scan3D = Record("XRay3D.Scan", MediaCategory.Scan, null);
                Volume = Record("XRay3D.Volume", MediaCategory.Volume, Scan3D);
                Projection = Record("XRay3D.Projection", MediaCategory.RasterImage, Volume);
                Surface = Record("FS.Surface", MediaCategory.Surface, Volume);
                SurfaceProjection = Record("FS.Projection", MediaCategory.RasterImage, Surface);
                Plan = Record("Implant.Plan", MediaCategory.Extension, Volume);
                Scan2D = Record("XRay2D.Pan.Scan", MediaCategory.Scan, null);
                Image = Record("XRay2D.Pan", MediaCategory.RasterImage, Scan2D);
                Computed = Record("XRay2D.Pan.Filtered", MediaCategory.RasterImage, Image);
                // Same logical name and parent as Image but only Active, not ActiveAndComplete, so
                // this is the one medium still being stored.
                Incomplete = Record("XRay2D.Pan", MediaCategory.RasterImage, Scan2D);
                Incomplete.State = MediaState.Active;
                Report = Record("Report.Pdf", MediaCategory.Report, null);
            }

            /// <summary>
            /// Lists all eleven records in tree order; the gateway and builder results below are
            /// compared against this order.
            /// </summary>
            public IList<MediaBaseDto> All => new[] { Scan3D, Volume, Projection, Surface, SurfaceProjection, Plan, Scan2D, Image, Computed, Incomplete, Report };

            /// <summary>
            /// A root record is its own RootNode and every descendant copies its parent's, so one
            /// tree shares one root guid. The gateway's search by RootNode relies on this.
            /// </summary>
            private static MediaBaseDto Record(string logicalName, MediaCategory category, MediaBaseDto parent)
            {
                var guid = Guid.NewGuid();
                return new MediaBaseDto
                {
                    Guid = guid,
                    Key = Math.Abs(guid.GetHashCode()),
                    Name = logicalName,
                    Descriptor = new MediaBaseDescriptorDto { LogicalName = logicalName, Category = category, IsXRay = logicalName.StartsWith("XRay") },
                    Parent = parent?.Guid,
                    RootNode = parent == null ? guid : parent.RootNode,
                    PatientKey = PatientKey,
                    State = MediaState.ActiveAndComplete,
                    AnatomicRegions = "11,12"
                };
            }
        }

        private static IMediaBaseDataService MediaData(IList<MediaBaseDto> records)
        {
            return ProxyFake<IMediaBaseDataService>.Create(
                ("GetByGuid", args => records.FirstOrDefault(record => record.Guid == (Guid)args[0])),
                ("SearchMediaBaseDtos", args =>
                {
                    // A record matches only if every query element matches, so an empty query
                    // matches all records. An element keyed by anything other than RootNode or
                    // PatientKey matches nothing.
                    var query = (QueryList)args[0];
                    return (IList<MediaBaseDto>)records.Where(record => query.QueryElements.All(element =>
                        element.Key == nameof(MediaBaseDto.RootNode) ? record.RootNode.Equals(element.Value)
                        : element.Key == nameof(MediaBaseDto.PatientKey) && Equals(record.PatientKey, element.Value))).ToList();
                }));
        }

        /// <summary>
        /// Only PatientGuid and PatientKey resolve; any other guid or key gives null.
        /// </summary>
        private static IPatientDataService PatientData()
        {
            var patient = new PatientDto { Key = PatientKey, Guid = PatientGuid };
            return ProxyFake<IPatientDataService>.Create(
                ("GetByGuid", args => (Guid)args[0] == PatientGuid ? patient : null),
                ("GetByKey", args => (int)args[0] == PatientKey ? patient : null));
        }

        private static MediaSummaryGateway Gateway(Records records) => new MediaSummaryGateway(MediaData(records.All), PatientData());

        /// <summary>
        /// Single also asserts that there is exactly one container per medium, and throws if there
        /// are none or several.
        /// </summary>
        private static IMediaSummaryContainer ContainerOf(IEnumerable<IMediaSummaryContainer> containers, MediaBaseDto record)
        {
            return containers.Single(container => container.Info.Guid == record.Guid);
        }

        /// <summary>
        /// Keeps the order of the summaries, so the Equal assertions check order as well as
        /// content.
        /// </summary>
        private static Guid[] Guids(IEnumerable<IMediaSummary> summaries) => summaries.Select(summary => summary.Guid).ToArray();

        [Fact]
        public void The_builder_groups_each_node_with_the_nodes_above_it_and_types_it_by_its_place_in_the_tree()
        {
            var records = new Records();
            // The second argument true lets the incomplete medium into the set (as the gateway
            // test shows), so leaving it out below is the builder's own rule.
            var set = Gateway(records).GetSummarySetByPatientGuid(PatientGuid, true);
            var builder = new MediaSummaryContainerBuilder();

            var containers = builder.BuildContainer(set).ToList();

            // Plain scans are opened through their images and volumes; media still being stored are left out.
            Assert.DoesNotContain(containers, container => container.Info.Guid == records.Scan3D.Guid || container.Info.Guid == records.Scan2D.Guid);
            Assert.DoesNotContain(containers, container => container.Info.Guid == records.Incomplete.Guid);
            // 11 records minus the two scans and the incomplete image leaves 8 containers.
            Assert.Equal(8, containers.Count);

            var volume = Assert.IsAssignableFrom<IVolumeWithSurfaceContainer>(ContainerOf(containers, records.Volume));
            // The volume's summaries run from its scan down: the scan, the volume, then the face
            // scan registered to it.
            Assert.Equal(new[] { records.Scan3D.Guid, records.Volume.Guid, records.Surface.Guid }, Guids(volume.GetContainingSummaries()));
            Assert.Same(volume, Assert.IsAssignableFrom<IProjectionContainer>(ContainerOf(containers, records.Projection)).ParentLink);
            Assert.IsAssignableFrom<ISurfaceContainer>(ContainerOf(containers, records.Surface));
            // A projection of the face scan belongs to the volume the face scan is registered to.
            Assert.Same(volume, Assert.IsAssignableFrom<IProjectionContainer>(ContainerOf(containers, records.SurfaceProjection)).ParentLink);
            Assert.Equal(records.Volume.Guid, Assert.IsAssignableFrom<IExtensionContainer>(ContainerOf(containers, records.Plan)).Anchor.Guid);

            var image = Assert.IsAssignableFrom<IOriginalRasterImageContainer>(ContainerOf(containers, records.Image));
            // The scan is the original image's parent; for the computed image it is two levels up.
            Assert.Equal(records.Scan2D.Guid, image.TryGetScan().Guid);
            Assert.Equal(new[] { records.Scan2D.Guid, records.Image.Guid }, Guids(image.GetContainingSummaries()));
            var computed = Assert.IsAssignableFrom<IComputedRasterImageContainer>(ContainerOf(containers, records.Computed));
            Assert.Equal(records.Scan2D.Guid, computed.TryGetScan().Guid);

            var report = ContainerOf(containers, records.Report);
            Assert.False(report is IRasterImageContainer || report is IVolumeContainer || report is IExtensionContainer);

            // The containers of one tree share it as their context.
            Assert.Same(ContainerOf(containers, records.Plan).ContainerContext.ContextRoot, volume.ContainerContext.ContextRoot);
            Assert.Equal(records.Scan3D.Guid, volume.ContainerContext.ContextRoot.MediaSummary.Guid);

            // With true the builder keeps the medium still being stored.
            Assert.Contains(builder.BuildContainer(set, true), container => container.Info.Guid == records.Incomplete.Guid);
            // One root per tree, in record order; the report has no parent and is a root of its
            // own.
            Assert.Equal(new[] { records.Scan3D.Guid, records.Scan2D.Guid, records.Report.Guid },
                builder.BuildTree(set).Select(root => root.MediaSummary.Guid).ToArray());
        }

        [Fact]
        public void The_gateway_reads_the_whole_tree_of_a_medium_and_leaves_out_media_still_being_stored()
        {
            var records = new Records();
            // Set on the image only, so IsOutsourced is checked against a record that has the
            // date.
            records.Image.OutsourcedDate = new DateTime(2024, 1, 1);
            var gateway = Gateway(records);

            // The computed image's tree is read through its root; without the flag the incomplete
            // image stays out.
            var set = gateway.GetSummarySet(records.Computed.Guid);

            Assert.Equal(new[] { records.Scan2D.Guid, records.Image.Guid, records.Computed.Guid }, Guids(set.Summaries));
            var image = set.Summaries.Single(summary => summary.Guid == records.Image.Guid);
            Assert.Equal(PatientGuid, image.PatientGuid);
            Assert.True(image.IsOutsourced);
            Assert.True(image.IsXRay);
            // The comma-separated regions "11,12" come back split.
            Assert.Equal(new[] { "11", "12" }, image.AnatomicRegions);
            Assert.Equal("XRay2D.Pan", image.MediaDescriptor.LogicalName);

            Assert.Contains(records.Incomplete.Guid, Guids(gateway.GetSummarySet(records.Image.Guid, true).Summaries));
            Assert.DoesNotContain(records.Incomplete.Guid, Guids(gateway.GetSummarySet(records.Image.Guid, true).OnlyStateComplete().Summaries));
            // Two media of one tree give the tree once; unknown media and patients give nothing.
            Assert.Equal(6, gateway.GetSummarySet(new[] { records.Projection.Guid, records.Plan.Guid, Guid.NewGuid() }).Summaries.Count);
            Assert.Empty(gateway.GetSummarySet(Guid.NewGuid()).Summaries);
            Assert.Empty(gateway.GetSummarySetByPatientGuid(Guid.NewGuid()).Summaries);
            // A null patient gives an empty set rather than an exception.
            Assert.Empty(gateway.GetSummarySet((IPatientModel)null).Summaries);
            // A patient model that answers only its Guid. Through this overload all eleven records
            // come back, the incomplete one too.
            Assert.Equal(records.All.Count, gateway.GetSummarySet(ProxyFake<IPatientModel>.Create(("get_Guid", args => PatientGuid))).Summaries.Count);
        }

        [Fact]
        public void The_import_listener_offers_the_selectable_containers_of_the_imported_media()
        {
            var records = new Records();
            var logger = ProxyFake<ILogger>.Create();
            var listener = new MediaImportListener(ProxyFake<ILoggerService>.Create(("GetLogger", args => logger)), Gateway(records),
                new MediaSummaryContainerBuilder(), null, null, null, null, ProxyFake<IImportFinishedRegistrar>.Create(), null,
                ProxyFake<IViewsetRepository>.Create(), null, null, null);

            var containers = listener.GetMediaSummaries(new[] { records.Scan2D.Guid, records.Image.Guid, records.Computed.Guid });

            // The plain scan asked for is not offered; the images come back in the order asked.
            Assert.Equal(new[] { records.Image.Guid, records.Computed.Guid }, containers.Select(container => container.Info.Guid).ToArray());
        }

        [Fact]
        public void Open_then_catalog_prefers_an_open_workspace_and_catalog_always_opens_a_new_one()
        {
            // Workspaces stand in as names here: the open ones, and the prototypes that make "New ..." workspaces.
            var openWorkspaces = new[] { "Other", "Open" };
            var catalog = new[] { "Lightbox", "Imaging3D" };
            Func<string, string> create = prototype => "New " + prototype;
            Func<string, bool> onlyOpenAccepts = workspace => workspace == "Open";
            Func<string, bool> only3DAccepts = prototype => prototype == "Imaging3D";
            var openThenCatalog = new OpenThenCatalogMediaWorkspaceSelectionStrategy();
            var catalogOnly = new CatalogMediaWorkspaceSelectionStrategy();

            // The accepted open workspace wins over creating one.
            Assert.Equal("Open", openThenCatalog.SelectWorkspace(openWorkspaces, onlyOpenAccepts, catalog, only3DAccepts, create));
            // The catalog strategy ignores open workspaces even when one would accept.
            Assert.Equal("New Imaging3D", catalogOnly.SelectWorkspace(openWorkspaces, onlyOpenAccepts, catalog, only3DAccepts, create));
            // With no accepting open workspace, the first accepting prototype is created.
            Assert.Equal("New Imaging3D", openThenCatalog.SelectWorkspace(openWorkspaces, workspace => false, catalog, only3DAccepts, create));
            // With nothing accepting either way, no workspace is selected.
            Assert.Null(openThenCatalog.SelectWorkspace(openWorkspaces, workspace => false, catalog, prototype => false, create));
        }

        [Fact]
        public void The_business_configuration_registers_the_services_and_the_filter_locator_finds_filters_by_their_factories()
        {
            var container = new OwsContainer();
            container.RegisterSingletonInstance(MediaData(new Records().All));
            container.RegisterSingletonInstance(PatientData());
            // The feature info resolved below takes its volume support from this provider.
            container.RegisterSingletonInstance(ProxyFake<IApplicationFeatureInfoProvider>.Create(("get_WantsToSupportVolumeData", args => true)));
            new MediaSummaryServicesBootstrapperConfiguration().ConfigureContainer(container);
            // Registered after the configuration and under a random name; the locator still finds
            // its filter below. CLAHE has no factory, so it is not found.
            container.Register<IOwsFilterFactory<IOwsViewFilter>, MedianFilterFactory>(Guid.NewGuid().ToString());

            var strategies = container.Resolve<IMediaWorkspaceSelectionStrategies>();
            Assert.IsType<OpenThenCatalogMediaWorkspaceSelectionStrategy>(strategies.OpenThenCatalog);
            Assert.IsType<CatalogMediaWorkspaceSelectionStrategy>(strategies.Catalog);
            // The strategies are registered as a single instance.
            Assert.Same(strategies, container.Resolve<IMediaWorkspaceSelectionStrategies>());
            Assert.IsType<MediaSummaryGateway>(container.Resolve<IMediaSummaryGateway>());
            Assert.IsType<MediaSummaryContainerBuilder>(container.Resolve<IMediaSummaryContainerBuilder>());
            Assert.True(container.Resolve<IOwsFeatureInfo>().SupportsVolumeData);

            var locator = container.Resolve<IFilterLocator>();
            Assert.True(locator.HasFilter(new MedianFilterParameters()));
            // A handle by filter name with an empty parameter string is enough to get the
            // instance.
            Assert.IsType<MedianFilter>(locator.TryGetViewFilterInstance(new GenericFilterHandle("MedianFilter", string.Empty)));
            Assert.False(locator.HasFilter(new ClaHeFilterParameters()));
            Assert.Null(locator.TryGetViewFilterInstance(new ClaHeFilterParameters()));
        }
    }
}
