namespace VelnoLin.Tools.Extensions.ExecutionContextTransfer
{
    /// <summary>
    /// Carries one piece of ambient state across an execution context transfer, as bytes.
    /// </summary>
    public interface IExecutionContextTransferHandler
    {
        /// <summary>
        /// Names the state this handler carries.
        /// </summary>
        string Identifier { get; }

        /// <summary>
        /// Reads the current state; false when there is none.
        /// </summary>
        bool TryGet(out byte[] data);

        /// <summary>
        /// Restores state read by <see cref="TryGet"/>.
        /// </summary>
        void Set(byte[] data);

        /// <summary>
        /// Removes the state.
        /// </summary>
        void Clear();
    }
}
