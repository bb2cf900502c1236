using NHibernate;

namespace VelnoLin.Data.Management.NHibernate.Contracts
{
    /// <summary>
    /// Opens sessions on the server's database.
    /// </summary>
    public interface IOwsSessionFactory
    {
        ISession OpenSession();
    }
}
