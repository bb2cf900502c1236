using System;
using System.Collections;
using System.Linq;
using Evvovik.Exposure.Client.Sorting;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Tools.Exceptions;
using Xunit;

namespace Presentation.Tests
{
    /// <summary>
    /// The exposure client's device list order: the devices of the station's own location first,
    /// the other locations alphabetically without regard to case.
    /// </summary>
    public class ExposureClientTests
    {
        [Fact]
        public void BiasedDeviceModelComparer_PutsPreferredLocationFirstThenOrdersCaseInsensitively()
        {
            // ArrayList because the comparer works on plain objects.
            var devices = new ArrayList
            {
                Device("b-room"),
                Device("Lab"),
                Device("C-room"),
                Device("a-room")
            };

            devices.Sort(new BiasedDeviceModelComparer("Lab"));

            // The preferred "Lab" comes first; the rest ignore case, so "C-room" sorts after
            // "a-room" and "b-room".
            Assert.Equal(new[] { "Lab", "a-room", "b-room", "C-room" }, devices.Cast<IDeviceModel>().Select(device => device.Location));
        }

        [Fact]
        public void BiasedDeviceModelComparer_SameLocationComparesEqualEvenWhenPreferred()
        {
            var comparer = new BiasedDeviceModelComparer("Lab");

            Assert.Equal(0, comparer.Compare(Device("Lab"), Device("Lab")));
            // Any other location sorts after the preferred one, so Compare returns 1.
            Assert.Equal(1, comparer.Compare(Device("a-room"), Device("Lab")));
        }

        [Fact]
        public void BiasedDeviceModelComparer_RejectsItemsThatAreNoDevices()
        {
            var comparer = new BiasedDeviceModelComparer("Lab");

            // An item that is no device model throws OwsInvalidArgumentException instead of being
            // ordered.
            Assert.Throws<OwsInvalidArgumentException>(() => comparer.Compare("Lab", Device("Lab")));
        }

        private static IDeviceModel Device(string location)
        {
            // Only the location differs in a way the comparer uses; the id is fresh for each
            // device.
            return new NetworkDeviceModel(Guid.NewGuid().ToString(), "Sensor " + location, location, true, null, null, null);
        }
    }
}
