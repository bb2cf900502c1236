namespace VelnoLin.Common.Registration
{
    /// <summary>
    /// An application of the data layer only (service clients, serialization): the mappings of that layer.
    /// </summary>
    public class DataLayerRequirement : LayerRequirement
    {
        public DataLayerRequirement()
            : base(ApplicationLayer.Data)
        {
        }
    }
}
