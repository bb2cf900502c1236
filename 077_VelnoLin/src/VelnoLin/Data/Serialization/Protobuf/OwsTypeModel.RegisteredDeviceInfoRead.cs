using System.Collections.Generic;
using VelnoLin.Data.Dto.DeviceRegistration;
using VelnoLin.Tools.Order;
using ProtoBuf;
using ProtoBuf.Meta;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : global::ProtoBuf.Meta.TypeModel
    {
        /// <summary>
        /// Reads one RegisteredDeviceInfo message into instance, or into a new object if instance
        /// is null. Fields may arrive in any order and may repeat; a repeated scalar overwrites the
        /// earlier value, while a repeated array field appends to the elements already on the
        /// object.
        /// </summary>
        private static RegisteredDeviceInfo DeserializeDeviceInfo(object instance, object reader)
        {
            RegisteredDeviceInfo result = (RegisteredDeviceInfo)instance;
            DeviceState deviceState = default(DeviceState);
            int field;
            while ((field = ReadFieldHeader2(reader)) > 0)
            {
                // The object is created lazily on the first field header, so an empty message
                // still reaches the creation after the loop and never returns null.
                if (result == null)
                {
                    result = CreateRegisteredDeviceInfo(reader);
                }

                switch (field)
                {
                    case 1:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                SetRegisteredDeviceUid(result, text);
                            }
                            break;
                        }
                    case 2:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                SetRegisteredDeviceDisplayName(result, text);
                            }
                            break;
                        }
                    case 3:
                        {
                            int stateValue = ((ProtoReader)reader).ReadInt32();
                            // Wire values are one higher than the enum values: wire 1 maps to
                            // state 0, up to wire 5 mapping to state 4. Any other value, including
                            // 0, goes to ThrowReaderEnumException.
                            switch (stateValue)
                            {
                                case 1:
                                    deviceState = (DeviceState)0;
                                    break;
                                case 2:
                                    deviceState = (DeviceState)1;
                                    break;
                                case 3:
                                    deviceState = (DeviceState)2;
                                    break;
                                case 4:
                                    deviceState = (DeviceState)3;
                                    break;
                                case 5:
                                    deviceState = (DeviceState)4;
                                    break;
                                default:
                                    ThrowReaderEnumException(reader, typeof(DeviceState), stateValue);
                                    break;
                            }
                            // The local deviceState starts at the enum default and holds only the
                            // last mapped value; it is assigned to the object each time field 3 is
                            // read.
                            SetRegisteredDeviceCurrentDeviceState(result, deviceState);
                            break;
                        }
                    case 4:
                        {
                            // Packed runs of the same field number are read in one pass, then
                            // placed after any names already on the object. Example: 2 existing
                            // names plus 3 read gives a 5-element array with the new ones at
                            // indexes 2 to 4.
                            string[] existing = (string[])GetRegisteredDeviceExclusivelyBoundMachineNames(result);
                            List<string> list = new List<string>();
                            int itemField = GetReaderFieldNumber(reader);
                            do
                            {
                                list.Add(((ProtoReader)reader).ReadString());
                            }
                            while (((ProtoReader)reader).TryReadFieldHeader(itemField));
                            // A null existing array counts as zero elements, so the first
                            // occurrence of the field replaces null with just the read items.
                            int existingCount = existing != null ? existing.Length : 0;
                            string[] merged = new string[existingCount + GetStringListCount(list)];
                            if (existingCount != 0)
                            {
                                CopyArrayTo(existing, merged, 0);
                            }
                            list.CopyTo(merged, existingCount);
                            SetRegisteredDeviceExclusivelyBoundMachineNames(result, merged);
                            break;
                        }
                    case 5:
                        {
                            string[] existing = (string[])GetRegisteredDeviceAcceptedTakeTypes(result);
                            List<string> list = new List<string>();
                            int itemField = ((ProtoReader)reader).FieldNumber;
                            do
                            {
                                // Unlike the single-string fields, items here are added even when
                                // null, so a null entry keeps its place in the array.
                                list.Add((string)ReadString2(reader));
                            }
                            while (TryReadFieldHeader2(reader, itemField));
                            int existingCount = existing != null ? existing.Length : 0;
                            string[] merged = new string[existingCount + GetStringListCount(list)];
                            if (existingCount != 0)
                            {
                                CopyArrayTo(existing, merged, 0);
                            }
                            CopyStringListToArray(list, merged, existingCount);
                            result.AcceptedTakeTypes = merged;
                            break;
                        }
                    case 6:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                SetRegisteredDeviceAcquisitionViewUrl(result, text);
                            }
                            break;
                        }
                    case 7:
                        SetRegisteredDeviceUseWholeSpaceForAcquisitionView(result, ReadBoolean2(reader));
                        break;
                    case 8:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                SetRegisteredDeviceSettingsViewUrl(result, text);
                            }
                            break;
                        }
                    case 9:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                result.DeviceStatusUrl = text;
                            }
                            break;
                        }
                    case 10:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                SetRegisteredDeviceAuthenticationUrl(result, text);
                            }
                            break;
                        }
                    case 11:
                        // Assigned without a null check, so a later field 11 always replaces an
                        // earlier one.
                        result.LastUpdateTime = ReadDateTime(reader);
                        break;
                    case 12:
                        {
                            string text = (string)ReadString2(reader);
                            if (text != null)
                            {
                                SetRegisteredDeviceLocation(result, text);
                            }
                            break;
                        }
                    case 13:
                        {
                            // Each entry is a length-delimited sub-message; the start and end
                            // tokens bracket exactly one item so the reader returns to the outer
                            // message after it.
                            UserDefinedInformation[] existing = result.UserDefinedInformation;
                            List<UserDefinedInformation> list = new List<UserDefinedInformation>();
                            int itemField = GetReaderFieldNumber(reader);
                            do
                            {
                                SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                                // Passing null makes the nested reader create a fresh item for
                                // every entry instead of merging into a previous one.
                                UserDefinedInformation item = ReadUserDefinedInformation(null, reader);
                                EndReaderSubItem(token, reader);
                                list.Add(item);
                            }
                            while (TryReadFieldHeader2(reader, itemField));
                            int existingCount = existing != null ? existing.Length : 0;
                            UserDefinedInformation[] merged = new UserDefinedInformation[existingCount + GetUserDefinedInformationListCount(list)];
                            if (existingCount != 0)
                            {
                                existing.CopyTo(merged, 0);
                            }
                            CopyUserDefinedInformationListToArray(list, merged, existingCount);
                            SetRegisteredDeviceUserDefinedInformation(result, merged);
                            break;
                        }
                    case 14:
                        {
                            ScanMode[] existing = result.SupportedScanModes;
                            List<ScanMode> list = new List<ScanMode>();
                            // Scan modes accept both encodings: a packed block (length-delimited,
                            // wire type String) holding several varints, or one varint per
                            // repeated field header. Both are read so either sender layout decodes
                            // the same list.
                            if (GetReaderWireType(reader) == WireType.String)
                            {
                                SubItemToken token = ProtoReader.StartSubItem((ProtoReader)reader);
                                // Reading stops at the end of the packed block, so an empty block
                                // adds nothing but still replaces a null array with an empty one.
                                while (ReaderHasSubValue(WireType.Variant, reader))
                                {
                                    list.Add(ReadRegisteredDeviceScanMode(reader));
                                }
                                ProtoReader.EndSubItem(token, (ProtoReader)reader);
                            }
                            else
                            {
                                int itemField = GetReaderFieldNumber(reader);
                                do
                                {
                                    list.Add(ReadRegisteredDeviceScanMode(reader));
                                }
                                while (TryReadFieldHeader2(reader, itemField));
                            }
                            int existingCount = existing != null ? existing.Length : 0;
                            // Merging follows the same rule as the other arrays: existing modes
                            // first, newly read ones after, e.g. 1 existing plus 2 read gives 3.
                            ScanMode[] merged = new ScanMode[existingCount + list.Count];
                            if (existingCount != 0)
                            {
                                CopyArrayTo(existing, merged, 0);
                            }
                            CopyScanModeListToArray(list, merged, existingCount);
                            SetRegisteredDeviceSupportedScanModes(result, merged);
                            break;
                        }
                    case 15:
                        SetRegisteredDeviceShowInSettings(result, ((ProtoReader)reader).ReadBoolean());
                        break;
                    case 16:
                        {
                            string text = ((ProtoReader)reader).ReadString();
                            if (text != null)
                            {
                                SetRegisteredDeviceServerThumbprint(result, text);
                            }
                            break;
                        }
                    case 17:
                        {
                            // The bytes read are appended to any secret already present, so a
                            // repeated field 17 yields the concatenation rather than the last
                            // value.
                            byte[] secret = (byte[])AppendBytesValue(GetRegisteredDeviceEncryptedSecret(result), reader);
                            if (secret != null)
                            {
                                SetEncryptedSecret(result, secret);
                            }
                            break;
                        }
                    default:
                        // Unknown field numbers are skipped, which lets messages carrying newer
                        // fields still be read.
                        SkipReaderField(reader);
                        break;
                }
            }

            // Reached when the message had no fields at all; the caller still receives an object.
            if (result == null)
            {
                result = CreateRegisteredDeviceInfo(reader);
            }
            return result;
        }

        /// <summary>
        /// Allocates without running a constructor, so field initializers and constructor logic do
        /// not run; then registers the object with the reader so references to it can be resolved
        /// during the read.
        /// </summary>
        private static RegisteredDeviceInfo CreateRegisteredDeviceInfo(object reader)
        {
            RegisteredDeviceInfo created = (RegisteredDeviceInfo)BclHelpers.GetUninitializedObject(typeof(RegisteredDeviceInfo));
            NoteReaderObject(created, reader);
            return created;
        }

        /// <summary>
        /// Same off-by-one mapping as device state: wire 1 to 6 become ScanMode 0 to 5. Anything
        /// else raises the reader's enum exception; the default return only satisfies the compiler
        /// after that call.
        /// </summary>
        private static ScanMode ReadRegisteredDeviceScanMode(object reader)
        {
            int value = ReadInt322(reader);
            switch (value)
            {
                case 1:
                    return (ScanMode)0;
                case 2:
                    return (ScanMode)1;
                case 3:
                    return (ScanMode)2;
                case 4:
                    return (ScanMode)3;
                case 5:
                    return (ScanMode)4;
                case 6:
                    return (ScanMode)5;
                default:
                    ThrowReaderEnumException(reader, typeof(ScanMode), value);
                    return default(ScanMode);
            }
        }
    }
}
