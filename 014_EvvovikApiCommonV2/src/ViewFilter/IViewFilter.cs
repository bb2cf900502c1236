/*
 * Declares a filter that writes a processed image from an input buffer to an output buffer,
 * reports display info, and saves and restores its parameters as a string.
 */
namespace Evvovik.Api.Common.V2.ViewFilter
{
    public interface IViewFilter
    {
        void Process(ImageHeader header, byte[] inputBuffer, byte[] outputBuffer);
        DisplayInfo GetDisplayInfo();
        string GetFilterParameters();
        void Restore(string filterParameters);
    }
}
