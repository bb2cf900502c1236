namespace VelnoLin.Data.Serialization.Protobuf;

using global::VelnoLin.Data.Dto.DeviceRegistration;
using global::VelnoLin.Tools.Order;
using global::ProtoBuf;
using global::ProtoBuf.Meta;

public sealed partial class OwsTypeModel : TypeModel
{
    /// <summary>
    /// Writes fields in ascending field number order, 1 through 17. Absent reference fields are
    /// skipped, while fields 3, 7, 11 and 15 are always written.
    /// </summary>
    private static void WriteRegisteredDeviceInfo(
        object o,
        object writer)
    {
        ProtoWriter dest = (ProtoWriter)writer;

        // Only the exact type is accepted. Any subclass instance throws instead of being written
        // as a RegisteredDeviceInfo.
        if (o.GetType() != typeof(RegisteredDeviceInfo))
        {
            ThrowUnexpectedSubtype(typeof(RegisteredDeviceInfo), o.GetType());
        }

        object uid = GetRegisteredDeviceUid(o);
        if (uid != null)
        {
            ProtoWriter.WriteFieldHeader(1, WireType.String, dest);
            WriteString(uid, writer);
        }

        object displayName = GetRegisteredDeviceDisplayName(o);
        if (displayName != null)
        {
            WriteFieldHeader(2, WireType.String, writer);
            ProtoWriter.WriteString((string)displayName, dest);
        }

        DeviceState enumVal1 = GetRegisteredDeviceCurrentDeviceState(o);
        WriteFieldHeader(3, WireType.Variant, writer);
        // The wire value is the enum value plus one, so DeviceState 0 goes out as 1 and 4 as 5.
        // Readers must apply the same shift, and a new member needs its own case or it throws.
        switch (enumVal1)
        {
            case (DeviceState)0:
            {
                ProtoWriter.WriteInt32(1, dest);
                break;
            }

            case (DeviceState)1:
            {
                WriteInt32(2, writer);
                break;
            }

            case (DeviceState)2:
            {
                ProtoWriter.WriteInt32(3, dest);
                break;
            }

            case (DeviceState)3:
            {
                WriteInt32(4, writer);
                break;
            }

            case (DeviceState)4:
            {
                WriteInt32(5, writer);
                break;
            }

            default:
            {
                // An undefined DeviceState value throws partway through the message, after fields
                // 1 to 3 have already been emitted.
                ThrowEnumWriteException(writer, enumVal1);
                break;
            }
        }

        object machineNames = GetRegisteredDeviceExclusivelyBoundMachineNames(o);
        if (machineNames != null)
        {
            string[] arr1 = (string[])machineNames;
            // Each non-null element gets its own field 4 entry, so the array is written unpacked
            // and null entries simply vanish. An empty array writes nothing, just as null does.
            for (int index1 = 0; index1 < arr1.Length; index1++)
            {
                string item1 = arr1[index1];
                if (item1 != null)
                {
                    WriteFieldHeader(4, WireType.String, writer);
                    WriteString(item1, writer);
                }
            }
        }

        object takeTypes = GetRegisteredDeviceAcceptedTakeTypes(o);
        if (takeTypes != null)
        {
            string[] arr1 = (string[])takeTypes;
            for (int index1 = 0; index1 < arr1.Length; index1++)
            {
                string item1 = arr1[index1];
                if (item1 != null)
                {
                    WriteFieldHeader(5, WireType.String, writer);
                    WriteString(item1, writer);
                }
            }
        }

        object acquisitionViewUrl = GetRegisteredDeviceAcquisitionViewUrl(o);
        if (acquisitionViewUrl != null)
        {
            WriteFieldHeader(6, WireType.String, writer);
            WriteString(acquisitionViewUrl, writer);
        }

        var val = (RegisteredDeviceInfo)o;

        var tmp6 = val.UseWholeSpaceForAcquisitionView;
        WriteFieldHeader(7, WireType.Variant, writer);
        WriteBoolean(tmp6, writer);

        var tmp0 = val.SettingsViewUrl;
        if (tmp0 != null)
        {
            WriteFieldHeader(8, WireType.String, writer);
            WriteString(tmp0, writer);
        }

        object deviceStatusUrl = GetRegisteredDeviceDeviceStatusUrl(o);
        if (deviceStatusUrl != null)
        {
            ProtoWriter.WriteFieldHeader(9, WireType.String, dest);
            ProtoWriter.WriteString((string)deviceStatusUrl, dest);
        }

        var tmp7 = val.AuthenticationUrl;
        if (tmp7 != null)
        {
            WriteFieldHeader(10, WireType.String, writer);
            WriteString(tmp7, writer);
        }

        var tmp1 = val.LastUpdateTime;
        // The update time is always written as a length-delimited field, even when it holds the
        // default value.
        ProtoWriter.WriteFieldHeader(11, WireType.String, dest);
        WriteDateTime(tmp1, writer);

        object location = GetRegisteredDeviceLocation(o);
        if (location != null)
        {
            WriteFieldHeader(12, WireType.String, writer);
            WriteString(location, writer);
        }

        // Each non-null entry is written as a separate length-prefixed field 13 sub-message. The
        // token must be passed to EndSubItem so the nested length is closed correctly.
        UserDefinedInformation[] arr2 = val.UserDefinedInformation;
        if (arr2 != null)
        {
            for (int index1 = 0; index1 < arr2.Length; index1++)
            {
                UserDefinedInformation item2 = arr2[index1];
                if (item2 != null)
                {
                    ProtoWriter.WriteFieldHeader(13, WireType.String, dest);
                    SubItemToken token1 = StartWriterSubItem(item2, writer);
                    ForwardDeviceSetterBs(item2, writer);
                    ProtoWriter.EndSubItem(token1, dest);
                }
            }
        }

        object scanModes = GetRegisteredDeviceSupportedScanModes(o);
        if (scanModes != null)
        {
            ScanMode[] arr3 = (ScanMode[])scanModes;
            for (int index1 = 0; index1 < arr3.Length; index1++)
            {
                ScanMode enumVal2 = arr3[index1];
                WriteFieldHeader(14, WireType.Variant, writer);
                // Same plus-one shift as DeviceState, so ScanMode 0 to 5 becomes 1 to 6. Each mode
                // gets its own unpacked field 14 entry.
                switch (enumVal2)
                {
                    case (ScanMode)0:
                    {
                        WriteInt32(1, writer);
                        break;
                    }

                    case (ScanMode)1:
                    {
                        WriteInt32(2, writer);
                        break;
                    }

                    case (ScanMode)2:
                    {
                        WriteInt32(3, writer);
                        break;
                    }

                    case (ScanMode)3:
                    {
                        WriteInt32(4, writer);
                        break;
                    }

                    case (ScanMode)4:
                    {
                        WriteInt32(5, writer);
                        break;
                    }

                    case (ScanMode)5:
                    {
                        WriteInt32(6, writer);
                        break;
                    }

                    default:
                    {
                        // An unknown ScanMode throws after any earlier modes have already been
                        // written to the stream.
                        ProtoWriter.ThrowEnumException(dest, enumVal2);
                        break;
                    }
                }
            }
        }

        var tmp2 = val.ShowInSettings;
        ProtoWriter.WriteFieldHeader(15, WireType.Variant, dest);
        WriteBoolean(tmp2, writer);

        object serverThumbprint = GetRegisteredDeviceServerThumbprint(o);
        if (serverThumbprint != null)
        {
            WriteFieldHeader(16, WireType.String, writer);
            WriteString(serverThumbprint, writer);
        }

        object encryptedSecret = GetRegisteredDeviceEncryptedSecret(o);
        if (encryptedSecret != null)
        {
            WriteFieldHeader(17, WireType.String, writer);
            // The secret is written as raw bytes in a length-delimited field rather than as a
            // string.
            WriteByteArrayToWriter(encryptedSecret, writer);
        }
    }
}
