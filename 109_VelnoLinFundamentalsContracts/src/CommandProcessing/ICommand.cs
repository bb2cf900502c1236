namespace VelnoLin.Fundamentals.Contracts.CommandProcessing
{
    /// <summary>
    /// Marker for a command that an <see cref="IAsyncCommandHandler{TCommand}"/> executes.
    /// </summary>
    public interface ICommand
    {
    }
}
