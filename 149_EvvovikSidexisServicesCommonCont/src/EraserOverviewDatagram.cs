/*
 * Combines one shared activation schedule with a list of eraser settings; both start as fresh
 * non-null objects on construction.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Evvovik.Sidexis.Services.Common.Contracts
{
    [DataContract]
    public class EraserOverviewDatagram
    {
        [DataMember]
        public ActivationSettingsDatagram ActivationSettings { get; set; } = new ActivationSettingsDatagram();

        [DataMember]
        public List<EraserDatagram> EraserSettings { get; set; } = new List<EraserDatagram>();
    }
}
