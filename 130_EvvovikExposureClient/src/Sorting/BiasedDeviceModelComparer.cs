/*
 * Non-generic comparer for sorting device models by Location, with the location given to the
 * constructor placed ahead of all others. For example, with "Lab" the order is "Lab", "attic",
 * "Basement". Items that are not device models are rejected with an exception.
 */
using System.Collections;
using VelnoLin.Business.DeviceManagement.Contracts;
using VelnoLin.Tools.Exceptions;

namespace Evvovik.Exposure.Client.Sorting
{
    public class BiasedDeviceModelComparer : IComparer
    {
        private readonly string _lowestValue;

        public BiasedDeviceModelComparer(string lowestValue)
        {
            _lowestValue = lowestValue;
        }


        public int Compare(object x, object y)
        {
            var model1 = x as IDeviceModel;
            var model2 = y as IDeviceModel;

            if (model1 == null || model2 == null)
            {
                throw new OwsInvalidArgumentException($"The compared items are not {typeof(IDeviceModel)}");
            }

            // The equality check comes first, so two models at the preferred location tie instead
            // of each sorting lower.
            if (model1.Location == model2.Location)
            {
                return 0;
            }

            if (model1.Location == _lowestValue)
            {
                return -1;
            }

            if (model2.Location == _lowestValue)
            {
                return 1;
            }

            var comparer = new CaseInsensitiveComparer();
            return comparer.Compare(model1.Location, model2.Location);
        }
    }
}
