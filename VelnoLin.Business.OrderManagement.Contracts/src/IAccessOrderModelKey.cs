namespace VelnoLin.Business.OrderManagement.Contracts
{
    /// <summary>
    /// An order model that gives access to the key (database id) of its order, through which the
    /// media acquired for the order are found.
    /// </summary>
    public interface IAccessOrderModelKey
    {
        int Key { get; }
    }
}
