using System.Collections.Generic;
using System.Linq;
using VelnoLin.Business.Model.Contracts.Configuration;

namespace Evvovik.Business.PatientManagement.Contracts
{
    /// <summary>
    /// The age thresholds of a patient's latest media and the colour each age is shown in.
    /// </summary>
    public class LastMediaConfiguration : IVersionableConfiguration
    {
        private List<Threshold> _thresholdList;

        public LastMediaConfiguration()
        {
            // Colours are ARGB strings as WPF reads them: green, then orange from three months,
            // then red from one year.
            ThresholdList = new[]
            {
                new Threshold { Color = "#FF00D860", TimePeriod = new TimePeriod(0, 0, 0) },
                new Threshold { Color = "#FFF8A700", TimePeriod = new TimePeriod(0, 3, 0) },
                new Threshold { Color = "#FFFE4E46", TimePeriod = new TimePeriod(0, 0, 1) },
            }.ToList();
        }

        /// <summary>
        /// Never null: after null is assigned the next read gives an empty list.
        /// </summary>
        public List<Threshold> ThresholdList
        {
            get { return _thresholdList ?? (_thresholdList = new List<Threshold>()); }
            set { _thresholdList = value; }
        }

        public string TypeIdentifier
        {
            get { return "LastMediaConfiguration"; }
        }
    }

    /// <summary>
    /// A media age (<see cref="TimePeriod"/>) and the colour it is shown in.
    /// </summary>
    public class Threshold
    {
        public TimePeriod TimePeriod { get; set; }

        public string Color { get; set; }
    }
}
