/*
 * Contract for a stream that reports whether it has been read.
 */
namespace Evvovik.MediaImExport.GenericImExport.Contracts;

public interface IReadOnceStream
{
    bool IsRead();
}
