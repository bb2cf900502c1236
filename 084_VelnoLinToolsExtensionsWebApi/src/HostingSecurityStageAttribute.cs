using System;

namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// Defines an attribute to mark service implementations as compliant to the hosting security architecture.
    /// </summary>
    [AttributeUsage(AttributeTargets.Assembly | AttributeTargets.Class)]
    public class HostingSecurityStageAttribute : Attribute
    {
        /// <summary>
        /// The stage is fixed at construction, so whatever reads this attribute sees one value per
        /// assembly or class.
        /// </summary>
        private readonly HostingSecurityStageType _stageType;

        /// <summary>
        /// Initializes a new instance of the <see cref="HostingSecurityStageAttribute"/> class.
        /// </summary>
        /// <param name="stageType">A <see cref="HostingSecurityStageType"/> that defines the hosting intention of the marked service.</param>
        public HostingSecurityStageAttribute(HostingSecurityStageType stageType)
        {
            _stageType = stageType;
        }

        /// <summary>
        /// Gets the <see cref="HostingSecurityStageType"/> that defines the hosting intention of the marked service.
        /// </summary>
        public HostingSecurityStageType Stage => _stageType;
    }
}
