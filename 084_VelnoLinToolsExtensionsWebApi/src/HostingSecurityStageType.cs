namespace VelnoLin.Tools.Extensions.WebApi
{
    /// <summary>
    /// The specific security stage to configure.
    /// </summary>
    public enum HostingSecurityStageType
    {
        /// <summary>
        /// There are no security considerations to be applied to the current stage.
        /// </summary>
        Unsecured,

        /// <summary>
        /// Stage 1 (Web listener stage) security configuration will be applied.
        /// </summary>
        SecuredStage1,

        /// <summary>
        /// Stage 2 (HTTP Request stage) security configuration will be applied.
        /// </summary>
        SecuredStage2
    }
}
