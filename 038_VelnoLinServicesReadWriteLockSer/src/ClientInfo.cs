/*
 * Holds a client's name, which is set once at construction and cannot change afterwards.
 */
using VelnoLin.Services.ReadWriteLockService.Contracts;

namespace VelnoLin.Services.ReadWriteLockService;

internal sealed class ClientInfo
{
    private readonly object _lock;

    public ClientInfo(string name)
    {
        _lock = new object();
        Name = name;
    }

    public string Name { get; }
}
