namespace VelnoLin.Business.MediaManagement.Contracts.MediaBase
{
    /// <summary>
    /// A data filter chain whose parameters can be read and replaced as a whole.
    /// </summary>
    public interface IFilteredRasterImageSource : IRasterImageSource
    {
        /// <summary>
        /// The parameters currently applied by the filter chain.
        /// </summary>
        object DataFilterParameters { get; }

        /// <summary>
        /// Applies the given parameters (as read from another chain's <see cref="DataFilterParameters"/>).
        /// </summary>
        void UpdateDataFilterParameters(object dataFilterParameters);
    }
}
