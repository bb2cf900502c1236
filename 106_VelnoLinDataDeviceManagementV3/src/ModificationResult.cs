namespace VelnoLin.Data.DeviceManagement.V3
{
    /// <summary>
    /// Describes the result of a modification.
    /// </summary>
    public class ModificationResult<TResult, TRequest>
    {
        /// <summary>
        /// Unlike the request type, both fields can be replaced after construction through the
        /// property setters.
        /// </summary>
        private TResult _result;

        private TRequest _request;

        /// <summary>
        /// Ctor
        /// </summary>
        public ModificationResult(TResult result, TRequest request)
        {
            // The values are assigned through the public setters, so a later reassignment follows
            // the same path as construction.
            Result = result;
            Request = request;
        }

        /// <summary>
        /// The result of the modification,
        /// </summary>
        public TResult Result { get => _result; set => _result = value; }

        /// <summary>
        /// The modification request that caused this result.
        /// </summary>
        public TRequest Request { get => _request; set => _request = value; }
    }
}
