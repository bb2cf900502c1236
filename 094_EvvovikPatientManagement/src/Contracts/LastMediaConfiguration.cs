/*
 * Versionable configuration holding a list of thresholds, each pairing a TimePeriod with a color
 * string; a new instance starts with three default thresholds.
 */
using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;
using VelnoLin.Tools;

namespace Evvovik.PatientManagement.Contracts
{
    /// <summary>
    /// Configuration that contains an ideal interval in which a image should be updated;
    /// </summary>
    public class LastMediaConfiguration : IVersionableConfiguration
    {
        private List<LastMediaConfigurationThreshold> _thresholdList;

        public LastMediaConfiguration()
        {
            // Builds the defaults in this order; the result is an ordinary mutable list, so
            // callers may add, remove or replace entries afterwards.
            ThresholdList = new[]
            {
                new LastMediaConfigurationThreshold { Color = "#FF00D860", TimePeriod = new TimePeriod(0,0,0) },
                new LastMediaConfigurationThreshold { Color = "#FFF8A700", TimePeriod = new TimePeriod(0, 3, 0) },
                new LastMediaConfigurationThreshold { Color = "#FFFE4E46", TimePeriod = new TimePeriod(0,0,1) },
            }.ToList();
        }

        public List<LastMediaConfigurationThreshold> ThresholdList
        {
            // Lazily creates an empty list when the field is null, so assigning null through the
            // setter gives an empty list on the next read rather than null.
            get { return _thresholdList ?? (_thresholdList = new List<LastMediaConfigurationThreshold>()); }

            set { _thresholdList = value; }
        }

        public string TypeIdentifier
        {
            // Constant for every instance, whatever the thresholds contain.
            get { return "LastMediaConfiguration"; }
        }
    }

    public class LastMediaConfigurationThreshold
    {
        private TimePeriod _timePeriod;
        private string _color;

        public TimePeriod TimePeriod
        {
            get { return _timePeriod; }
            set { _timePeriod = value; }
        }

        public string Color
        {
            get { return _color; }
            set { _color = value; }
        }
    }
}
