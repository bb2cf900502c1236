using System;
using System.Collections.Generic;
using System.IO;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Protobuf.Contracts;
using VelnoLin.Data.Serialization.Protobuf;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Tools.Extensions.Query.Contracts;
using Xunit;

namespace Data.Tests
{
    /// <summary>
    /// Round trips through the precompiled protobuf model (part 077): written by its writers, read
    /// back by its readers.
    /// </summary>
    public class PrecompiledSerializerTests
    {
        /// <summary>
        /// Writes the value with the precompiled model and reads it back as T. The stream is
        /// rewound first, because reading starts at the current position. The null existing value
        /// means a new instance is read.
        /// </summary>
        private static T RoundTrip<T>(T value)
        {
            // A fresh model for each call keeps the tests independent of one another.
            var model = new OwsTypeModel();
            using (var stream = new MemoryStream())
            {
                model.Serialize(stream, value);
                stream.Position = 0;
                return (T)model.Deserialize(stream, null, typeof(T));
            }
        }

        [Fact]
        public void MediaSession_with_nested_workspaces_and_nullable_members_round_trips()
        {
            var frame = new MediaFrameDto { Key = 5, Guid = Guid.NewGuid(), Title = "Frame", MediaBaseGuid = Guid.NewGuid(), FrameTypeQualifiedName = "Frames.Xray, Frames" };
            // The session holds one workspace, which holds one frame, so a single round trip
            // covers two levels of nested lists.
            var workspace = new MediaWorkspaceDto
            {
                Key = 3,
                Guid = Guid.NewGuid(),
                Title = "Workspace",
                WorkspaceType = "Compare",
                CreationTimeStamp = new DateTime(2021, 3, 4, 5, 6, 7, DateTimeKind.Utc),
                MediaFrameDtos = new List<MediaFrameDto> { frame }
            };
            var session = new MediaSessionDto
            {
                Key = 7,
                Guid = Guid.NewGuid(),
                PatientGuid = Guid.NewGuid(),
                Title = "Session",
                CreationTimeStamp = new DateTime(2020, 1, 2, 3, 4, 5, DateTimeKind.Utc),
                LastModified = new DateTime(2021, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                RecentListDate = new DateTime(2022, 1, 1, 0, 0, 0, DateTimeKind.Utc),
                PreviewFile = "preview.png",
                CurrentMediaWorkspaceGuid = workspace.Guid,
                DeletionDate = null,
                MediaWorkspaceDtos = new List<MediaWorkspaceDto> { workspace }
            };

            // The variable is typed as the DTO, so T is MediaSessionDto and the model reads back
            // that type.
            MediaSessionDto read = RoundTrip(session);

            Assert.Equal(session.Key, read.Key);
            Assert.Equal(session.Guid, read.Guid);
            Assert.Equal(session.PatientGuid, read.PatientGuid);
            Assert.Equal(session.Title, read.Title);
            Assert.Equal(session.CreationTimeStamp, read.CreationTimeStamp);
            Assert.Equal(session.LastModified, read.LastModified);
            Assert.Equal(session.RecentListDate, read.RecentListDate);
            Assert.Equal(session.PreviewFile, read.PreviewFile);
            Assert.Equal(session.CurrentMediaWorkspaceGuid, read.CurrentMediaWorkspaceGuid);
            Assert.Null(read.DeletionDate);

            MediaWorkspaceDto readWorkspace = Assert.Single(read.MediaWorkspaceDtos);
            Assert.Equal(workspace.Key, readWorkspace.Key);
            Assert.Equal(workspace.Title, readWorkspace.Title);
            Assert.Equal(workspace.WorkspaceType, readWorkspace.WorkspaceType);
            Assert.Equal(workspace.CreationTimeStamp, readWorkspace.CreationTimeStamp);

            MediaFrameDto readFrame = Assert.Single(readWorkspace.MediaFrameDtos);
            Assert.Equal(frame.Guid, readFrame.Guid);
            Assert.Equal(frame.Title, readFrame.Title);
            Assert.Equal(frame.MediaBaseGuid, readFrame.MediaBaseGuid);
            Assert.Equal(frame.FrameTypeQualifiedName, readFrame.FrameTypeQualifiedName);
        }

        [Fact]
        public void User_with_deletion_date_and_roles_round_trips()
        {
            var user = new UserDto
            {
                Key = 4,
                Guid = Guid.NewGuid(),
                FirstName = "Ann",
                LastName = "Lee",
                Degree = "Dr.",
                IsActive = true,
                IsVisible = true,
                IsDeleted = true,
                DeletionDate = new DateTime(2020, 5, 5, 0, 0, 0, DateTimeKind.Utc),
                Roles = new List<RoleDto> { new RoleDto { Key = 1, Guid = Guid.NewGuid(), RoleName = "Dentist", IsVisible = true } }
            };

            UserDto read = RoundTrip(user);

            Assert.Equal(user.FirstName, read.FirstName);
            Assert.Equal(user.LastName, read.LastName);
            Assert.Equal(user.Degree, read.Degree);
            Assert.True(read.IsActive);
            Assert.True(read.IsDeleted);
            Assert.Equal(user.DeletionDate, read.DeletionDate);
            RoleDto role = Assert.Single(read.Roles);
            Assert.Equal("Dentist", role.RoleName);
        }

        [Fact]
        public void QueryList_round_trips_through_its_surrogates()
        {
            var query = new AndQueryList();
            query.AddQueryEntry("PatientId", 5, QueryOperator.Equal);
            query.AddQueryEntry("LastName", "Lee", QueryOperator.Unequal);
            var cardIds = new OrQueryList();
            cardIds.AddQueryEntry("Key", new List<int> { 1, 2 }, QueryOperator.InList);
            query.AddSubQueryList(cardIds);
            query.AddOrderByEntry("LastName", QueryOrderType.Descending);

            // The implicit conversion turns the query into its surrogate, which is what the model
            // writes. Assigning the result to a QueryList converts it back.
            QueryListSurrogate surrogate = query;
            QueryList read = RoundTrip(surrogate);

            // The concrete list types survive the round trip: And at the top, Or for the sub-list.
            Assert.IsType<AndQueryList>(read);
            Assert.Equal(query.Guid, read.Guid);
            // Elements come back in the order they were added. Value is an object, so the boxed 5
            // must still be an int to compare equal.
            Assert.Collection(read.QueryElements,
                element =>
                {
                    Assert.Equal("PatientId", element.Key);
                    Assert.Equal(5, element.Value);
                    Assert.Equal(QueryOperator.Equal, element.Operator);
                },
                element =>
                {
                    Assert.Equal("LastName", element.Key);
                    Assert.Equal("Lee", element.Value);
                    Assert.Equal(QueryOperator.Unequal, element.Operator);
                });
            QueryList sub = Assert.Single(read.SubQueryLists);
            Assert.IsType<OrQueryList>(sub);
            var subElement = Assert.Single(sub.QueryElements);
            // The list value keeps its item type, List<int>.
            Assert.Equal(new List<int> { 1, 2 }, subElement.Value);
            Assert.Equal(QueryOperator.InList, subElement.Operator);
            // The order-by entry and its direction are carried as well.
            OrderByElement order = Assert.Single(read.QueryOrderDirection.OrderByElements);
            Assert.Equal("LastName", order.PropertyName);
            Assert.Equal(QueryOrderType.Descending, order.OrderDirection);
        }
    }
}
