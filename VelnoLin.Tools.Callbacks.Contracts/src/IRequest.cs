namespace VelnoLin.Tools.Callbacks.Contracts
{
    /// <summary>
    /// A request a view model sends to its view (for example to veil it); the view picks the
    /// handler by the request's type.
    /// </summary>
    public interface IRequest
    {
    }
}
