using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Evvovik.Business.MediaDisplay;
using Evvovik.MediaDisplay.MediaTemplate;
using Evvovik.Sidexis.Business.Common.Contracts.Viewsets;
using Evvovik.Sidexis.Business.Common.MediaFrame;
using Evvovik.Sidexis.Business.Common.MediaWorkspace;
using Evvovik.Sidexis.Business.Common.Contracts.MediaDisplay;
using VelnoLin.Business.MediaManagement.Contracts.MediaBase;
using VelnoLin.Business.MediaManagement.Contracts.MediaFrame.Base;
using VelnoLin.Business.MediaManagement.Contracts.MediaSession.Persistence;
using VelnoLin.Business.MediaManagement.Contracts.Viewset;
using VelnoLin.Business.MediaManagement.MediaSession;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Business.Model.Contracts.MediaBaseDescriptor;
using VelnoLin.Tools.Extensions.Media;
using Xunit;

namespace Business.Tests
{
    /// <summary>
    /// The light desk places its media with the zone layout that its module (part 091) registers as the
    /// desk's layout template, and moves a dragged frame. Frames and media carry WPF types (Media3D,
    /// BitmapSource), so the frames here are plain stand-ins that keep their position and size, and the
    /// tests need WPF to run.
    /// </summary>
    public class LightDeskLayoutTests
    {
        private static IMediaFrameModel Frame(MediaClassification classification, DateTime taken, double width, double height)
        {
            var values = new Dictionary<string, object> { ["X"] = 0d, ["Y"] = 0d, ["Width"] = width, ["Height"] = height };
            var descriptor = ProxyFake<IMediaBaseDescriptorModel>.Create(("get_Classification", _ => classification));
            var medium = ProxyFake<IMediaBaseModel>.Create(("get_MediaDescriptor", _ => descriptor), ("get_CreationTimeStamp", _ => taken));
            var guid = Guid.NewGuid();
            IMediaFrameModel frame = null;
            // A desk finds its frames by Equals, which the stand-in answers by reference.
            var members = new List<(string, Func<object[], object>)> { ("get_MediaRoot", _ => medium), ("get_Guid", _ => guid), ("Equals", arguments => ReferenceEquals(arguments[0], frame)) };
            foreach (var name in values.Keys.ToList())
            {
                members.Add(("get_" + name, _ => values[name]));
                members.Add(("set_" + name, arguments => values[name] = arguments[0]));
            }

            return frame = ProxyFake<IMediaFrameModel>.Create(members.ToArray());
        }

        [WpfFact]
        public void The_light_desk_layout_puts_panoramas_side_by_side_newest_first_in_the_top_zone_centred_in_the_desk()
        {
            // As the light desk module registers it: the zone layout that optimizes free space.
            var layout = new ZoneLayoutTemplate(new PatientManagementTests.NullLoggerService(), true);
            var older = Frame(MediaClassification.Opg, new DateTime(2020, 3, 1), 300, 150);
            var newer = Frame(MediaClassification.Opg, new DateTime(2021, 3, 1), 300, 150);

            layout.Layout(new[] { older, newer }, Enumerable.Empty<IPlaceholderModel>(), Enumerable.Empty<LayoutConstraint>(), new Size(1000, 800));

            Assert.Equal(0, newer.Y);
            Assert.Equal(0, older.Y);
            Assert.Equal(newer.X + newer.Width, older.X, 6);
            Assert.Equal(1000 - (older.X + older.Width), newer.X, 6);
            Assert.InRange(newer.Width + older.Width, 1, 1000);
            Assert.Equal(2.0, newer.Width / newer.Height, 2);
        }

        [WpfFact]
        public void A_frame_dragged_on_the_light_desk_goes_where_the_drag_puts_it_never_off_the_desk_and_stays_unlaid_out()
        {
            // The view's drag handler moves a frame through the view model's MoveElement to the desk's SetFramePosition;
            // the frame is on the desk as a restored session puts it there.
            var baseArgs = new MediaWorkspaceBaseDIArgs(null, null, new PatientManagementTests.NullLoggerService());
            var args = new SidexisMediaWorkspaceBaseDIArgs(baseArgs, new MFTypeConfiguration(ProxyFake<IOwsCategorizedConfiguration>.Create()), null, null, null, null, null);
            var viewsets = ProxyFake<IViewsetQueryService>.Create(("FindViewsetScanModels", _ => new List<IScanModel>()));
            var desk = new LightDeskWorkspaceModel(args, null, null, null, null, viewsets, null, ProxyFake<IViewsetChangedBroker>.Create(), null, null, null, null, null, null);
            var frame = Frame(MediaClassification.Opg, new DateTime(2021, 3, 1), 300, 150);
            desk.FromDtos(new[] { new FrameRestorationResult(frame) });

            desk.SetFramePosition(frame, -15, 40);

            Assert.Equal(0, frame.X);
            Assert.Equal(40, frame.Y);
            Assert.False(desk.AutoRequestLayout);
        }
    }
}
