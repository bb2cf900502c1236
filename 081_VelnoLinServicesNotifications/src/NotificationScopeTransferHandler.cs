/*
 * Carries the current notification scope across an execution-context transfer by packing its
 * transfer DTO into bytes and rebuilding it on the receiving side. TryGet encodes the ambient
 * scope, Set decodes and installs it, and Clear removes it. Encode and Decode must stay in the
 * same order: selection byte, Guid flag, optional 16 Guid bytes, count byte, then the strings.
 */
using VelnoLin.Services.Notifications.Contract;
using VelnoLin.Services.Notifications.Contract.Internal;
using VelnoLin.Tools.Extensions.ExecutionContextTransfer;
using System;
using System.IO;
using System.Linq;

namespace VelnoLin.Services.Notifications;

public sealed class NotificationScopeTransferHandler : IExecutionContextTransferHandler
{
    private readonly string _id = "NotificationScope";

    public string Identifier => _id;

    /// <summary>
    /// With no ambient scope it reports false and gives null data, so there is nothing to send.
    /// </summary>
    bool IExecutionContextTransferHandler.TryGet(out byte[] data)
    {
        if (NotificationScope.Current != null)
        {
            data = Encode(((INotificationScope)NotificationScope.Current).GetTransferDto());
            return true;
        }

        data = null;
        return false;
    }

    void IExecutionContextTransferHandler.Set(byte[] data)
    {
        NotificationScope.Set(Decode(data));
    }

    void IExecutionContextTransferHandler.Clear() => NotificationScope.Clear();

    private static byte[] Encode(NotificationScopeTransferDto scopeDto)
    {
        using MemoryStream stream = new MemoryStream();

        using BinaryWriter writer = new BinaryWriter(stream);

        // The selection is written as a single byte, which Decode reads back with ReadByte and
        // casts.
        writer.Write((byte)scopeDto.ScopeSelection);

        writer.Write(scopeDto.TrackingGuid.HasValue);

        // The Guid's 16 bytes are written only when the preceding flag is true.
        if (scopeDto.TrackingGuid.HasValue)
            writer.Write(scopeDto.TrackingGuid.Value.ToByteArray());

        // A null list and an empty list both write a zero count, so Decode cannot tell them apart.
        if (scopeDto.RelatedNotificationTypes != null && scopeDto.RelatedNotificationTypes.Any())
        {
            writer.Write((byte)scopeDto.RelatedNotificationTypes.Length);

            for (int i = 0; i < scopeDto.RelatedNotificationTypes.Length; i++)
            {
                writer.Write(scopeDto.RelatedNotificationTypes[i]);
            }
        }
        else
        {
            writer.Write((byte)0);
        }

        // Flush moves anything BinaryWriter has buffered into the stream before ToArray copies it.
        writer.Flush();

        return stream.ToArray();
    }

    private static NotificationScopeTransferDto Decode(byte[] data)
    {
        var dto = new NotificationScopeTransferDto();

        using Stream stream = new MemoryStream(data);

        using BinaryReader reader = new BinaryReader(stream);

        dto.ScopeSelection = (NotificationScopeSelection)reader.ReadByte();

        if (reader.ReadBoolean())
            dto.TrackingGuid = new Guid(reader.ReadBytes(16));
        else
            dto.TrackingGuid = null;

        var relatedNotificationCount = reader.ReadByte();

        // With a zero count the DTO's RelatedNotificationTypes is never assigned; for example, an
        // empty array sent in does not come back as an empty array.
        if (relatedNotificationCount > 0)
        {
            var relatedTypes = new System.Collections.Generic.List<string>();
            while (relatedNotificationCount-- > 0)
            {
                relatedTypes.Add(reader.ReadString());
            }

            dto.RelatedNotificationTypes = relatedTypes.ToArray();
        }

        return dto;
    }
}
