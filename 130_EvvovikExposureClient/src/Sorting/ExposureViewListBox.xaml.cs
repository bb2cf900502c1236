/*
 * Orders DeviceViewModels by their model's Location and always puts devices at the given lowest
 * location first. The rest are sorted case-insensitively by Location, then by Name within the same
 * Location. Passing anything other than a DeviceViewModel throws.
 */
using VelnoLin.Tools.Exceptions;
using Evvovik.Exposure.Client.ViewModels;
using System.Collections;
using System.Collections.Generic;

namespace Evvovik.Exposure.Client.Sorting
{
    public class BiasedDeviceViewModelComparer : IComparer
    {
        private readonly string _lowestValue;

        public BiasedDeviceViewModelComparer(string lowestValue)
        {
            _lowestValue = lowestValue;
        }

        public int Compare(object x, object y)
        {
            var viewModelX = x as DeviceViewModel;
            var viewModelY = y as DeviceViewModel;
            if (viewModelX == null) throw new OwsInvalidArgumentException($"The compared items are not {typeof(DeviceViewModel)}");
            if (viewModelY == null) throw new OwsInvalidArgumentException($"The compared items are not {typeof(DeviceViewModel)}");
            // Example with lowest value "Import": X at "Import" and Y at "Room2" gives -1, so X
            // comes first whatever the names.
            if (viewModelX.Model.Location == _lowestValue && viewModelY.Model.Location != _lowestValue) return -1;
            if (viewModelY.Model.Location == _lowestValue && viewModelX.Model.Location != _lowestValue) return 1;

            if (viewModelX.Model.Location == viewModelY.Model.Location)
            {
                // Two devices at the lowest location compare equal, so the sort decides their
                // order. Devices that share any other location are ordered by Name.
                return viewModelX.Model.Location == _lowestValue
                    ? 0
                    : new CaseInsensitiveComparer().Compare(viewModelX.Name, viewModelY.Name);
            }

            // Different locations that are not the lowest are compared case-insensitively as
            // strings.
            return new CaseInsensitiveComparer().Compare(viewModelX.Model.Location, viewModelY.Model.Location);
        }
    }
}
