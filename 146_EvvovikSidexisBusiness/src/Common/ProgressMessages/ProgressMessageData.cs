/*
 * Immutable pairing of a progress token with a message type; both are set once in the constructor
 * and exposed through read-only properties.
 */
using VelnoLin.Tools.Extensions.Progress.Contracts;

namespace Evvovik.Sidexis.Business.Common.ProgressMessages;

public class ProgressMessageData
{
    private readonly ProgressMessageType _messageType;
    private readonly IProgressToken _progress;

    public ProgressMessageData(IProgressToken progress, ProgressMessageType messageType)
    {
        _progress = progress;
        _messageType = messageType;
    }

    public ProgressMessageType MessageType => _messageType;

    public IProgressToken Progress => _progress;
}
