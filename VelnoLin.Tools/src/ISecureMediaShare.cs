namespace VelnoLin.Tools
{
    /// <summary>
    /// The secure media share (SPData): the network share for media with restricted access.
    /// </summary>
    public interface ISecureMediaShare
    {
        /// <summary>
        /// The share's UNC path (\\host\share).
        /// </summary>
        string UncPath { get; }
    }
}
