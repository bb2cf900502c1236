namespace VelnoLin.Fundamentals.Contracts.QueryProcessing
{
    /// <summary>
    /// Marker for a query whose handler returns a <typeparamref name="TResult"/>.
    /// </summary>
    public interface IQuery<TResult>
    {
    }
}
