using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf;

public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel {
	private static global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto DeserializeViewBox(object value, object source) {
		int fieldNumber;
		SubItemToken token;
		while ((fieldNumber = ((ProtoReader)source).ReadFieldHeader()) > 0) {
			switch (fieldNumber) {
				case 1:
				{
					// Each case creates the object lazily, so a message whose first field is any
					// of these still yields one instance. Noting it with the reader keeps
					// reference tracking consistent with the written graph.
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					// The current frame is handed to the nested reader so it can fill an existing
					// value; only a non-null result replaces it.
					global::VelnoLin.Data.Dto.Viewsets.Rect subValue = ((global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto)value).Frame;
					token = StartReaderSubItem(source);
					object frameObject = ResolveViewBoxFrame(subValue, source);
					EndReaderSubItem(token, source);
					global::VelnoLin.Data.Dto.Viewsets.Rect frame = (global::VelnoLin.Data.Dto.Viewsets.Rect)frameObject;
					if ((object)frame != null) {
						SetViewBoxFrame(value, frame);
					}
					break;
				}
				case 2:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					string anatomicRegion = (string)ReadString2(source);
					if (anatomicRegion != null) {
						SetViewBoxAnatomicRegion(value, anatomicRegion);
					}
					break;
				}
				case 3:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					string logicalName = ((ProtoReader)source).ReadString();
					if (logicalName != null) {
						SetViewBoxMediaDescriptorLogicalName(value, logicalName);
					}
					break;
				}
				case 4:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					int orderPosition = ReadInt322(source);
					SetViewBoxOrderPosition(value, orderPosition);
					break;
				}
				case 5:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					// Reading the field at all sets the rotation to a value; a box without field 5
					// keeps a null rotation.
					int? SensorRotation = new int?(ReadInt322(source));
					((global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto)value).SensorRotation = SensorRotation;
					break;
				}
				case 6:
				{
					if (value == null) {
						value = BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					global::System.Guid AssociatedImageGuid = BclHelpers.ReadGuid((ProtoReader)source);
					((global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto)value).AssociatedImageGuid = AssociatedImageGuid;
					break;
				}
				// Unknown field numbers are skipped, so data written with extra fields still
				// reads.
				default:
				{
					if (value == null) {
						value = BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
						NoteReaderObject(value, source);
					}
					((ProtoReader)source).SkipField();
					break;
				}
			}
		}
		// An empty message, with no fields at all, still returns a new box rather than null.
		if (value == null) {
			value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto));
			global::ProtoBuf.ProtoReader.NoteObject(value, (ProtoReader)source);
		}
		return (global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto)value;
	}
	private static void WriteViewsetFields(object value, object destination)
	{
		SubItemToken token;
		// Only the exact type is written; a derived type throws instead of being serialized as its
		// base and silently dropping its own fields.
		if (value.GetType() != typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto)) {
			ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto), value.GetType());
		}
		object totalSize = GetViewsetTotalSize(value);
		if (totalSize != null)
		{
			WriteFieldHeader(1, WireType.String, destination);
			token = StartWriterSubItem(totalSize, destination);
			ForwardViewsetSetterBj(totalSize, destination);
			EndWriterSubItem(token, destination);
		}
		global::System.Collections.Generic.List<global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto> ViewBoxes = ((global::VelnoLin.Data.Dto.Viewsets.ViewsetDto)value).ViewBoxes;
		// A null list writes nothing and an empty list also writes nothing, so both read back as
		// no field 2.
		if (ViewBoxes != null)
		{
			foreach (var item in ViewBoxes)
			{
				// Each box is written as its own length-delimited field 2 entry, which matches the
				// repeated-field read loop.
				WriteFieldHeader(2, WireType.String, destination);
				token = StartWriterSubItem(item, destination);
				ForwardViewsetSetterBk(item, destination);
				EndWriterSubItem(token, destination);
			}
		}
		object descriptorName = GetViewsetAssociatedMediaDescriptorName(value);
		// A null name is left out entirely rather than written as an empty string.
		if (descriptorName != null)
		{
			WriteFieldHeader(3, WireType.String, destination);
			ProtoWriter.WriteString((string)descriptorName, (ProtoWriter)destination);
		}
	}
	private static global::VelnoLin.Data.Dto.Viewsets.ViewsetDto DeserializeViewset(object value, object source)
	{
		int fieldNumber;
		SubItemToken token;
		while ((fieldNumber = ((ProtoReader)source).ReadFieldHeader()) > 0) {
			switch (fieldNumber) {
				case 1:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto));
						NoteReaderObject(value, source);
					}
					global::VelnoLin.Data.Dto.Viewsets.Size subValue = ((global::VelnoLin.Data.Dto.Viewsets.ViewsetDto)value).TotalSize;
					token = StartReaderSubItem(source);
					object sizeObject = ForwardViewsetGetterDj(subValue, source);
					EndReaderSubItem(token, source);
					global::VelnoLin.Data.Dto.Viewsets.Size TotalSize = (global::VelnoLin.Data.Dto.Viewsets.Size)sizeObject;
					if ((object)TotalSize != null) {
						SetViewsetTotalSize(value, TotalSize);
					}
					break;
				}
				case 2:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto));
						NoteReaderObject(value, source);
					}
					global::System.Collections.Generic.List<global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto> originalViewBoxes = ((global::VelnoLin.Data.Dto.Viewsets.ViewsetDto)value).ViewBoxes;
					// Boxes are appended to any list the object already holds, so merging into an
					// existing viewset extends its boxes instead of replacing them.
					global::System.Collections.Generic.List<global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto> ViewBoxes = originalViewBoxes ?? new global::System.Collections.Generic.List<global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto>();
					int listFieldNumber = ((ProtoReader)source).FieldNumber;
					// Consecutive field-2 entries form one repeated list, so read boxes until the
					// next header has a different number; that header then stays pending for the
					// outer loop.
					do {
						token = StartReaderSubItem(source);
						object item = ForwardViewsetGetterDk(null, source);
						EndReaderSubItem(token, source);
						ViewBoxes.Add((global::VelnoLin.Data.Dto.Viewsets.ViewBoxDto)item);
					} while (TryReadFieldHeader2(source, listFieldNumber));
					// The property is assigned only when a new list was created; an existing list
					// was filled in place.
					if (originalViewBoxes != ViewBoxes) {
						((global::VelnoLin.Data.Dto.Viewsets.ViewsetDto)value).ViewBoxes = ViewBoxes;
					}
					break;
				}
				case 3:
				{
					if (value == null) {
						value = BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto));
						NoteReaderObject(value, source);
					}
					string descriptorName = (string)ReadString2(source);
					if (descriptorName != null) {
						SetViewsetAssociatedMediaDescriptorName(value, descriptorName);
					}
					break;
				}
				default:
				{
					if (value == null) {
						value = CreateUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto));
						NoteReaderObject(value, source);
					}
					SkipReaderField(source);
					break;
				}
			}
		}
		// An empty message still returns a new viewset rather than null.
		if (value == null)
		{
			value = BclHelpers.GetUninitializedObject(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetDto));
			NoteReaderObject(value, source);
		}
		return (global::VelnoLin.Data.Dto.Viewsets.ViewsetDto)value;
	}
	private static void WriteTemplateConfiguration(object value, object destination)
	{
		SubItemToken token;
		// Only the exact template configuration type is accepted here, for the same reason.
		if (value.GetType() != typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)) {
			ThrowUnexpectedSubtype(typeof(global::VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration), value.GetType());
		}
		global::System.Collections.Generic.List<global::VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto> Templates = ((global::VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)value).Templates;
		if(Templates != null)
		{
			// Each template becomes a separate length-delimited field 1 entry.
			foreach(var item in Templates)
			{
				WriteFieldHeader(1, WireType.String, destination);
				token = StartWriterSubItem(item, destination);
				ForwardViewsetSetterBn(item, destination);
				ProtoWriter.EndSubItem(token, (ProtoWriter)destination);
			}
		}
		// Fields 2 and 3 are written every time, even at zero or false, so a reader always gets an
		// explicit value for them.
		int countdown = GetViewsetTemplateConfigurationExposureCountdownInSeconds(value);
		ProtoWriter.WriteFieldHeader(2, WireType.Variant, (ProtoWriter)destination);
		ProtoWriter.WriteInt32(countdown, (ProtoWriter)destination);
		bool showGuidanceImage = GetViewsetTemplateConfigurationShowGuidanceImage(value);
		ProtoWriter.WriteFieldHeader(3, WireType.Variant, (ProtoWriter)destination);
		WriteBoolean(showGuidanceImage, destination);
		global::VelnoLin.Tools.SensorHolderSystem system = GetViewsetTemplateConfigurationSensorHolderSystem(value);
		WriteFieldHeader(4, WireType.Variant, destination);
		// The enum goes out as fixed wire numbers, None as 1 and Standard as 2, not as its
		// underlying value. Any other member throws, so a new holder system needs its own branch
		// here and in the reader.
		if (system == global::VelnoLin.Tools.SensorHolderSystem.None)
		{
			WriteInt32(1, destination);
		}
		else if (system == global::VelnoLin.Tools.SensorHolderSystem.Standard)
		{
			ProtoWriter.WriteInt32(2, (ProtoWriter)destination);
		}
		else
		{
			ThrowEnumWriteException(destination, system);
		}
	}
}
