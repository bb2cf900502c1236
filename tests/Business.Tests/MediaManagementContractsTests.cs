using System;
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.MediaManagement.Contracts.Filters;
using VelnoLin.Business.MediaManagement.Contracts.ImportExport.ImportInfos;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase.MediaSummaryExtensions.MediaSummaryContainer.Types;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using Xunit;

namespace Business.Tests
{
    public class MediaManagementContractsTests
    {
        [Fact]
        public void MediaLoadResult_Merge_KeepsTheParentTreeAndCombinesTheImportData()
        {
            // Each result brings one order and only the child has a finding, so the merge must
            // concatenate orders and keep the child's findings and extension media.
            var parent = new MediaLoadResult(null, new[] { new OrderImportInfo() }, null);
            parent.AddGenxData(null, null, null, null, null, new Dictionary<string, byte[]> { { "chunk", new byte[] { 1 } } });
            var child = new MediaLoadResult(null, new[] { new OrderImportInfo() }, new[] { new FindingImportInfo() });
            child.AddGenxData(null, null, new[] { new ExtensionMediaImportInfo() }, null, null, new Dictionary<string, byte[]> { { "chunk", new byte[] { 2 } }, { "other", new byte[] { 3 } } });

            var merged = MediaLoadResult.Merge(parent, child);

            Assert.Equal(2, merged.Orders.Count);
            Assert.Single(merged.Findings);
            Assert.Single(merged.ExtensionMedia);
            // A chunk path given twice keeps the parent's content.
            Assert.Equal(new byte[] { 1 }, merged.RelevantChunks["chunk"]);
            // The child's chunk "other" is added, and "chunk" stays a single entry: 2 in all.
            Assert.Equal(2, merged.RelevantChunks.Count);
            // With no parent, Merge hands back the child instance itself, not a merged copy.
            Assert.Same(child, MediaLoadResult.Merge(null, child));
        }

        [Fact]
        public void MediaInfo_GetSelfAndAllChildren_ListsTheTreeDepthFirst()
        {
            // Only the path differs between nodes; it is what the order assertion reads.
            MediaInfo Create(string path) => new MediaInfo((factory, progress, parent) => null, path, null, null, 0, null, null, null, false);
            var root = Create("root");
            var first = Create("first");
            first.Children.Add(Create("grandchild"));
            root.Children.Add(first);
            root.Children.Add(Create("second"));

            // Pre-order depth first: a node's whole subtree comes before its next sibling, so
            // "grandchild" precedes "second".
            Assert.Equal(new[] { "root", "first", "grandchild", "second" }, root.GetSelfAndAllChildren().Select(info => info.Filepath));
            Assert.True(root.IsValidMedia);
            Assert.False(MediaInfo.Fail("File not found", "x.tif").IsValidMedia);
        }

        /// <summary>
        /// Deleted media are hidden unless deleted data is shown; media that aren't deleted are
        /// visible.
        /// </summary>
        [Theory]
        [InlineData(false, false, true)]
        [InlineData(true, false, false)]
        [InlineData(true, true, true)]
        public void IsVisibleByDeletionState_HidesDeletedMediaUnlessDeletedDataIsShown(bool isDeleted, bool showDeletedData, bool expected)
        {
            var container = new FakeContainer(new FakeSummary { IsDeleted = isDeleted });

            Assert.Equal(expected, container.IsVisibleByDeletionState(showDeletedData));
        }

        [Fact]
        public void SessionPersistenceAware_AsEnumerable_YieldsOnlyTheItemAndRejectsNull()
        {
            var item = new FakePersistenceAware();

            Assert.Same(item, item.AsEnumerable().Single());
            // ToList forces enumeration, so the test holds whether the null check runs on the call
            // or on the first iteration.
            Assert.Throws<ArgumentNullException>(() => ((ISessionPersistenceAware)null).AsEnumerable().ToList());
        }

        [Fact]
        public void FilterBase_Copy_KeepsTheActiveStateButNotTheData()
        {
            var filter = new CountingFilter { IsActive = false };
            filter.SetInput("input");
            filter.SetOutput("output");

            var copy = (CountingFilter)filter.Copy();

            Assert.NotSame(filter, copy);
            Assert.False(copy.IsActive);
            Assert.Null(copy.Input);
            Assert.Equal("input", filter.Input);
            // A filter only accepts input of its own type argument; an int given to a string
            // filter is refused.
            Assert.Throws<ArgumentException>(() => filter.SetInput(42));
        }

        /// <summary>
        /// Exposes the protected input so the test can see that a copy does not carry it over.
        /// </summary>
        private sealed class CountingFilter : FilterBase<string>
        {
            public string Input => InputModel;
            public override void Apply() { }
            public override bool IsEqualTo(IOwsViewFilter other) => other is CountingFilter;
        }

        /// <summary>
        /// Only IsDeleted is set by the tests; the other members just satisfy the interface.
        /// </summary>
        private sealed class FakeSummary : IMediaSummary
        {
            public Guid Guid { get; set; }
            public int Id { get; set; }
            public string Name { get; set; }
            public string Hash { get; set; }
            public IMediaBaseDescriptorModel MediaDescriptor { get; set; }
            public Guid? PatientGuid { get; set; }
            public DateTime CreationTimeStamp { get; set; }
            public DateTime DateCreated { get; set; }
            public DateTime DateUpdated { get; set; }
            public IEnumerable<string> AnatomicRegions { get; set; }
            public bool IsOutsourced { get; set; }
            public bool? WasCreatedOnSite { get; set; }
            public string PreviewImagePath { get; set; }
            public bool IsHidden { get; set; }
            public bool IsDeleted { get; set; }
            public bool IsXRay { get; set; }
            public bool IsInitial { get; set; }
            public DateTime InsertionTimeStamp { get; set; }
        }

        private sealed class FakeContainer : IMediaSummaryContainer
        {
            public FakeContainer(IMediaSummary info) => Info = info;
            public IMediaSummary Info { get; }
            /// <summary>
            /// The container holds only its own summary, so visibility depends on that one
            /// IsDeleted flag.
            /// </summary>
            public IEnumerable<IMediaSummary> GetContainingSummaries() => new[] { Info };
            public IMediaSummaryContainerContext ContainerContext => null;
        }

        private sealed class FakePersistenceAware : ISessionPersistenceAware
        {
            public Guid Guid { get; } = Guid.NewGuid();
            /// <summary>
            /// An item with no dependents, so AsEnumerable has to yield exactly the item itself.
            /// </summary>
            public IEnumerable<ISessionPersistenceAware> GetPersistenceObjects() => this.AsEnumerable();
            public void UpdateGuid(Guid newGuid) { }
            public void ResetGuid() { }
            public void UpdateDependencies(IReadOnlyDictionary<Guid, Guid> map) { }
            public void UpdateKey(int newKey) { }
            public void ResetKey() { }
            public void ClearKey() { }
        }
    }
}
