namespace VelnoLin.Business.Provisioning.StateData
{
    /// <summary>
    /// Marks the values one wizard page shows and edits. The wizard state data (the model) hands a
    /// page its state data on entering and takes it back on leaving.
    /// </summary>
    public interface IStateData
    {
    }
}
