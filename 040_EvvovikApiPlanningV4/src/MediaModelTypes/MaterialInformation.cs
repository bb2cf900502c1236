namespace Evvovik.Api.Planning.V4.MediaModelTypes {
    /// <summary>
    /// Immutable description of one material; all values are fixed at construction.
    /// </summary>
    public class MaterialInformation {
        private readonly string _developerReadableName;
        private readonly float _attenuationAt50KeV;
        private readonly ushort _mean;
        /// <summary>
        /// Sigma is nullable, so a material may carry a mean without a spread; callers must handle
        /// null.
        /// </summary>
        private readonly float? _sigma;

        public MaterialInformation(string developerReadableName, float attenuationAt50KeV, ushort mean, float? sigma) {
            this._developerReadableName = developerReadableName;
            _attenuationAt50KeV = attenuationAt50KeV;
            _mean = mean;
            _sigma = sigma;
        }

        public string DeveloperReadableName => _developerReadableName;

        public float AttenuationAt50KeV => _attenuationAt50KeV;

        public ushort Mean => _mean;

        public float? Sigma => _sigma;
    }
}
