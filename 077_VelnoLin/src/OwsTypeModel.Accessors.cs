using ProtoBuf;
using ProtoBuf.Meta;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using VelnoLin.Data.Dto;
using VelnoLin.Data.Dto.Viewsets;
using VelnoLin.Tools;
using VelnoLin.Tools.Order;

namespace VelnoLin.Data.Serialization.Protobuf;
/// <summary>
/// Serialization assembly for Protobuf
/// </summary>
public sealed partial class OwsTypeModel : ProtoBuf.Meta.TypeModel
{
#pragma warning disable CS1591
    /// <summary>
    /// Each accessor takes the target as object and casts it to the concrete DTO type. Passing an
    /// instance of any other type throws InvalidCastException, so callers must pair every accessor
    /// with the type it names. Reference-typed members (strings, arrays, nested DTOs) are returned
    /// as object, while value-typed members keep their own type so they are not boxed on each read.
    /// </summary>
    internal static object GetQualityCheckSlimDescription(object o) => ((VelnoLin.Data.Dto.QualityCheckSlimDto)o).Description;
    internal static void SetQualityCheckSlimCreationDate(object o, System.DateTime value) => ((VelnoLin.Data.Dto.QualityCheckSlimDto)o).CreationDate = value;
    internal static object GetMediaLocalizationCultureCode(object o) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).CultureCode;
    internal static object GetMediaLocalizationShortName(object o) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).ShortName;
    internal static object GetMediaLocalizationVerboseName(object o) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).VerboseName;
    internal static bool GetMediaLocalizationIsDeleted(object o) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).IsDeleted;
    internal static object GetMediaLocalizationMediaDescriptor(object o) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).MediaDescriptor;
    /// <summary>
    /// The reader travels as object and is cast back to ProtoReader here, so a caller must pass the
    /// reader of the current read and nothing else. The key, type and options must match those used
    /// by WriteNetObjectToWriter for the same field, or the stored object graph cannot be read
    /// back.
    /// </summary>
    internal static object ReadNetObjectFromReader(object o, object reader, int key, System.Type type, ProtoBuf.BclHelpers.NetObjectOptions options) => ProtoBuf.BclHelpers.ReadNetObject(o, (ProtoBuf.ProtoReader)reader, key, type, options);
    /// <summary>
    /// The assigned value must be a MediaBaseDescriptorDto or null. A null value passes through the
    /// cast unchanged.
    /// </summary>
    internal static void SetMediaLocalizationMediaDescriptor(object o, object value) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).MediaDescriptor = ((VelnoLin.Data.Dto.MediaBaseDescriptorDto)value);
    /// <summary>
    /// String setters use a plain cast, so null is assigned as null, and a non-string value throws
    /// InvalidCastException.
    /// </summary>
    internal static void SetMediaLocalizationCultureCode(object o, object value) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).CultureCode = ((string)value);
    internal static void SetMediaLocalizationShortName(object o, object value) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).ShortName = ((string)value);
    internal static void SetMediaLocalizationVerboseName(object o, object value) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).VerboseName = ((string)value);
    internal static void SetMediaLocalizationIsDeleted(object o, bool value) => ((VelnoLin.Data.Dto.MediaBaseDescriptorLocalizationDto)o).IsDeleted = value;
    internal static int GetMediaQualityCheckRelationshipQualityCheckId(object o) => ((VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)o).QualityCheckId;
    internal static int GetMediaQualityCheckRelationshipMediaBaseId(object o) => ((VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)o).MediaBaseId;
    internal static void SetMediaQualityCheckRelationshipQualityCheckId(object o, int value) => ((VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)o).QualityCheckId = value;
    internal static void SetMediaQualityCheckRelationshipMediaBaseId(object o, int value) => ((VelnoLin.Data.Dto.MediaBaseQualityCheckRelationshipDto)o).MediaBaseId = value;
    internal static object GetMediaFrameTitle(object o) => ((VelnoLin.Data.Dto.MediaFrameDto)o).Title;
    internal static object GetMediaFrameFrameTypeQualifiedName(object o) => ((VelnoLin.Data.Dto.MediaFrameDto)o).FrameTypeQualifiedName;
    /// <summary>
    /// Guid members are returned unboxed. An empty Guid is still an ordinary value and is passed on
    /// like any other.
    /// </summary>
    internal static System.Guid GetMediaSessionPatientGuid(object o) => ((VelnoLin.Data.Dto.MediaSessionDto)o).PatientGuid;
    internal static object GetMediaSessionTitle(object o) => ((VelnoLin.Data.Dto.MediaSessionDto)o).Title;
    /// <summary>
    /// DateTime members are returned as DateTime values. Their Kind is whatever the DTO holds,
    /// since nothing here converts it.
    /// </summary>
    internal static System.DateTime GetMediaSessionLastModified(object o) => ((VelnoLin.Data.Dto.MediaSessionDto)o).LastModified;
    internal static System.DateTime GetMediaSessionRecentListDate(object o) => ((VelnoLin.Data.Dto.MediaSessionDto)o).RecentListDate;
    internal static object GetMediaSessionPreviewFile(object o) => ((VelnoLin.Data.Dto.MediaSessionDto)o).PreviewFile;
    internal static void SetMediaSessionPatientGuid(object o, System.Guid value) => ((VelnoLin.Data.Dto.MediaSessionDto)o).PatientGuid = value;
    internal static void SetMediaSessionLastModified(object o, System.DateTime value) => ((VelnoLin.Data.Dto.MediaSessionDto)o).LastModified = value;
    internal static void SetMediaSessionRecentListDate(object o, System.DateTime value) => ((VelnoLin.Data.Dto.MediaSessionDto)o).RecentListDate = value;
    internal static void SetMediaSessionPreviewFile(object o, object value) => ((VelnoLin.Data.Dto.MediaSessionDto)o).PreviewFile = ((string)value);
    internal static object GetMediaWorkspaceTitle(object o) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).Title;
    internal static System.DateTime GetMediaWorkspaceCreationTimeStamp(object o) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).CreationTimeStamp;
    internal static System.DateTime GetMediaWorkspaceLastModified(object o) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).LastModified;
    internal static object GetMediaWorkspacePreviewLocation(object o) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).PreviewLocation;
    internal static object GetMediaWorkspacePreviewFile(object o) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).PreviewFile;
    internal static void SetMediaWorkspaceTitle(object o, object value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).Title = ((string)value);
    internal static void SetMediaWorkspaceCreationTimeStamp(object o, System.DateTime value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).CreationTimeStamp = value;
    internal static void SetMediaWorkspaceLastModified(object o, System.DateTime value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).LastModified = value;
    internal static void SetMediaWorkspacePreviewLocation(object o, object value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).PreviewLocation = ((string)value);
    internal static void SetMediaWorkspacePreviewFile(object o, object value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).PreviewFile = ((string)value);
    internal static void SetMediaWorkspaceWorkspaceType(object o, object value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).WorkspaceType = ((string)value);
    internal static void SetMediaWorkspaceWorkspaceCategory(object o, object value) => ((VelnoLin.Data.Dto.MediaWorkspaceDto)o).WorkspaceCategory = ((string)value);
    internal static object GetOrderRequestingStation(object o) => ((VelnoLin.Data.Dto.OrderDto)o).RequestingStation;
    internal static System.DateTime GetOrderCreationTimeStamp(object o) => ((VelnoLin.Data.Dto.OrderDto)o).CreationTimeStamp;
    internal static object GetOrderOrderMediaType(object o) => ((VelnoLin.Data.Dto.OrderDto)o).OrderMediaType;
    /// <summary>
    /// This is the write-side counterpart of ReadNetObjectFromReader. The key and NetObjectOptions
    /// given here must equal those given on read for the same field, because the reader interprets
    /// the bytes according to those options.
    /// </summary>
    internal static void WriteNetObjectToWriter(object o, object writer, int key, ProtoBuf.BclHelpers.NetObjectOptions options) => ProtoBuf.BclHelpers.WriteNetObject(o, (ProtoBuf.ProtoWriter)writer, key, options);
    /// <summary>
    /// Enum members keep their enum type, so the caller gets the ScanMode value without boxing.
    /// </summary>
    internal static VelnoLin.Tools.Order.ScanMode GetOrderScanMode(object o) => ((VelnoLin.Data.Dto.OrderDto)o).ScanMode;
    internal static object GetOrderAnatomicRegions(object o) => ((VelnoLin.Data.Dto.OrderDto)o).AnatomicRegions;
    internal static object GetOrderReason(object o) => ((VelnoLin.Data.Dto.OrderDto)o).Reason;
    internal static object GetOrderIndicatingDoctor(object o) => ((VelnoLin.Data.Dto.OrderDto)o).IndicatingDoctor;
    /// <summary>
    /// ExternalOrderId is read as long to pair with WriteInt64ToWriter.
    /// </summary>
    internal static long GetOrderExternalOrderId(object o) => ((VelnoLin.Data.Dto.OrderDto)o).ExternalOrderId;
    /// <summary>
    /// ExternalOrderId is a long, so it goes through the 64-bit writer. Writing it as a 32-bit
    /// value would cut off ids above Int32.MaxValue.
    /// </summary>
    internal static void WriteInt64ToWriter(long o, object writer) => ProtoBuf.ProtoWriter.WriteInt64(o, (ProtoBuf.ProtoWriter)writer);
    internal static object GetOrderExternalAccessionNumber(object o) => ((VelnoLin.Data.Dto.OrderDto)o).ExternalAccessionNumber;
    internal static VelnoLin.Tools.Order.OrderState GetOrderState(object o) => ((VelnoLin.Data.Dto.OrderDto)o).State;
    internal static object GetOrderRadiologyTech(object o) => ((VelnoLin.Data.Dto.OrderDto)o).RadiologyTech;
    internal static int GetOrderPatientId(object o) => ((VelnoLin.Data.Dto.OrderDto)o).PatientId;
    internal static System.Guid GetOrderPatientGuid(object o) => ((VelnoLin.Data.Dto.OrderDto)o).PatientGuid;
    internal static object GetOrderPatientFirstName(object o) => ((VelnoLin.Data.Dto.OrderDto)o).PatientFirstName;
    internal static object GetOrderPatientLastName(object o) => ((VelnoLin.Data.Dto.OrderDto)o).PatientLastName;
    internal static VelnoLin.Tools.Sex GetOrderPatientSex(object o) => ((VelnoLin.Data.Dto.OrderDto)o).PatientSex;
    internal static bool GetOrderIsPatientPregnant(object o) => ((VelnoLin.Data.Dto.OrderDto)o).IsPatientPregnant;
    internal static int GetOrderWeekOfPregnancy(object o) => ((VelnoLin.Data.Dto.OrderDto)o).WeekOfPregnancy;
    internal static void SetOrderRequestingStation(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).RequestingStation = ((string)value);
    internal static void SetOrderCreationTimeStamp(object o, System.DateTime value) => ((VelnoLin.Data.Dto.OrderDto)o).CreationTimeStamp = value;
    /// <summary>
    /// OrderMediaType shares the MediaBaseDescriptorDto type with the localization's
    /// MediaDescriptor, so the same nested reader serves both.
    /// </summary>
    internal static void SetOrderOrderMediaType(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).OrderMediaType = ((VelnoLin.Data.Dto.MediaBaseDescriptorDto)value);
    internal static void SetOrderScanMode(object o, VelnoLin.Tools.Order.ScanMode value) => ((VelnoLin.Data.Dto.OrderDto)o).ScanMode = value;
    internal static void SetOrderAnatomicRegions(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).AnatomicRegions = ((string)value);
    /// <summary>
    /// IndicatingDoctor and RadiologyTech are both UserDto, read by the same nested reader.
    /// </summary>
    internal static void SetOrderIndicatingDoctor(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).IndicatingDoctor = ((VelnoLin.Data.Dto.UserDto)value);
    /// <summary>
    /// This is the read counterpart of WriteInt64ToWriter. The reader is cast from object and must
    /// be the one positioned on the field.
    /// </summary>
    internal static long ReadInt64FromReader(object o) => ((ProtoBuf.ProtoReader)o).ReadInt64();
    internal static void SetOrderExternalAccessionNumber(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).ExternalAccessionNumber = ((string)value);
    internal static void SetOrderState(object o, VelnoLin.Tools.Order.OrderState value) => ((VelnoLin.Data.Dto.OrderDto)o).State = value;
    internal static void SetOrderRadiologyTech(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).RadiologyTech = ((VelnoLin.Data.Dto.UserDto)value);
    internal static void SetOrderPatientId(object o, int value) => ((VelnoLin.Data.Dto.OrderDto)o).PatientId = value;
    internal static void SetOrderPatientGuid(object o, System.Guid value) => ((VelnoLin.Data.Dto.OrderDto)o).PatientGuid = value;
    internal static void SetOrderPatientLastName(object o, object value) => ((VelnoLin.Data.Dto.OrderDto)o).PatientLastName = ((string)value);
    internal static void SetOrderPatientSex(object o, VelnoLin.Tools.Sex value) => ((VelnoLin.Data.Dto.OrderDto)o).PatientSex = value;
    internal static object GetUserFirstName(object o) => ((VelnoLin.Data.Dto.UserDto)o).FirstName;
    internal static object GetUserLastName(object o) => ((VelnoLin.Data.Dto.UserDto)o).LastName;
    internal static object GetUserDegree(object o) => ((VelnoLin.Data.Dto.UserDto)o).Degree;
    internal static object GetUserPassword(object o) => ((VelnoLin.Data.Dto.UserDto)o).Password;
    internal static void SetUserFirstName(object o, object value) => ((VelnoLin.Data.Dto.UserDto)o).FirstName = ((string)value);
    internal static void SetUserLastName(object o, object value) => ((VelnoLin.Data.Dto.UserDto)o).LastName = ((string)value);
    internal static void SetUserDegree(object o, object value) => ((VelnoLin.Data.Dto.UserDto)o).Degree = ((string)value);
    internal static void SetUserIsActive(object o, bool value) => ((VelnoLin.Data.Dto.UserDto)o).IsActive = value;
    internal static void SetUserIsVisible(object o, bool value) => ((VelnoLin.Data.Dto.UserDto)o).IsVisible = value;
    internal static void SetUserPassword(object o, object value) => ((VelnoLin.Data.Dto.UserDto)o).Password = ((string)value);
    internal static System.DateTime GetQualityCheckCreationDate(object o) => ((VelnoLin.Data.Dto.QualityCheckDto)o).CreationDate;
    internal static object GetQualityCheckDescription(object o) => ((VelnoLin.Data.Dto.QualityCheckDto)o).Description;
    internal static object GetQualityCheckHardwareSet(object o) => ((VelnoLin.Data.Dto.QualityCheckDto)o).HardwareSet;
    internal static object GetQualityCheckComment(object o) => ((VelnoLin.Data.Dto.QualityCheckDto)o).Comment;
    internal static void SetQualityCheckCreationDate(object o, System.DateTime value) => ((VelnoLin.Data.Dto.QualityCheckDto)o).CreationDate = value;
    internal static void SetQualityCheckDescription(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckDto)o).Description = ((string)value);
    internal static void SetQualityCheckHardwareSet(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckDto)o).HardwareSet = ((VelnoLin.Data.Dto.HardwareSetDto)value);
    /// <summary>
    /// Parent is itself a QualityCheckDto, so a chain of checks is read recursively through the
    /// same type.
    /// </summary>
    internal static void SetQualityCheckParent(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckDto)o).Parent = ((VelnoLin.Data.Dto.QualityCheckDto)value);
    internal static void SetQualityCheckStandard(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckDto)o).Standard = ((VelnoLin.Data.Dto.QualityCheckStandardDto)value);
    internal static void SetQualityCheckComment(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckDto)o).Comment = ((string)value);
    internal static object GetQualityCheckStandardName(object o) => ((VelnoLin.Data.Dto.QualityCheckStandardDto)o).Name;
    internal static void SetQualityCheckStandardName(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckStandardDto)o).Name = ((string)value);
    internal static System.DateTime GetQualityCheckSummaryCreationDate(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).CreationDate;
    internal static bool GetQualityCheckSummaryIsAcceptance(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).IsAcceptance;
    internal static System.Guid GetQualityCheckSummaryDeviceGuid(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).DeviceGuid;
    internal static object GetQualityCheckSummaryHardwareSetName(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).HardwareSetName;
    internal static object GetQualityCheckSummaryDeviceName(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).DeviceName;
    internal static object GetQualityCheckSummaryDeviceLocation(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).DeviceLocation;
    internal static object GetQualityCheckSummaryComment(object o) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).Comment;
    internal static void SetQualityCheckSummaryCreationDate(object o, System.DateTime value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).CreationDate = value;
    internal static void SetQualityCheckSummaryIsAcceptance(object o, bool value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).IsAcceptance = value;
    internal static void SetQualityCheckSummaryDeviceGuid(object o, System.Guid value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).DeviceGuid = value;
    internal static void SetQualityCheckSummaryHardwareSetGuid(object o, System.Guid value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).HardwareSetGuid = value;
    internal static void SetQualityCheckSummaryHardwareSetName(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).HardwareSetName = ((string)value);
    internal static void SetQualityCheckSummaryDeviceName(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).DeviceName = ((string)value);
    internal static void SetQualityCheckSummaryComment(object o, object value) => ((VelnoLin.Data.Dto.QualityCheckSummaryDto)o).Comment = ((string)value);
    internal static object GetRoleRoleName(object o) => ((VelnoLin.Data.Dto.RoleDto)o).RoleName;
    internal static bool GetRoleIsVisible(object o) => ((VelnoLin.Data.Dto.RoleDto)o).IsVisible;
    internal static void SetRoleIsVisible(object o, bool value) => ((VelnoLin.Data.Dto.RoleDto)o).IsVisible = value;
    internal static object GetXGVolumeInfoChunkPaths(object o) => ((VelnoLin.Data.Dto.XGVolumeInfoDto)o).ChunkPaths;
    /// <summary>
    /// This count sizes the string array that CopyStringListToArray or CopyArrayTo then fills. It
    /// is read before the copy so that the array has exactly the needed length.
    /// </summary>
    internal static int GetStringListCount(object o) => ((System.Collections.Generic.List<string>)o).Count;
    /// <summary>
    /// Array.CopyTo throws when the target is too short to hold every element from the given index
    /// onward, or when the element types are incompatible. The target array therefore has to be
    /// sized to at least index plus the source length before this is called.
    /// </summary>
    internal static void CopyArrayTo(object o, object target, int index) => ((System.Array)o).CopyTo((System.Array)target, index);
    /// <summary>
    /// ChunkPaths is stored as string[]. A list built while reading must be turned into an array
    /// before it reaches this setter.
    /// </summary>
    internal static void SetXGVolumeInfoChunkPaths(object o, object value) => ((VelnoLin.Data.Dto.XGVolumeInfoDto)o).ChunkPaths = ((string[])value);
    internal static void SetXGVolumeInfoFbpParamsXml(object o, object value) => ((VelnoLin.Data.Dto.XGVolumeInfoDto)o).FbpParamsXml = ((string)value);
    internal static object GetDescriptorLocalizationCulture(object o) => ((VelnoLin.Data.Dto.Viewsets.DescriptorLocalizationDto)o).Culture;
    internal static object GetDescriptorLocalizationShortName(object o) => ((VelnoLin.Data.Dto.Viewsets.DescriptorLocalizationDto)o).ShortName;
    internal static object GetDescriptorLocalizationVerboseName(object o) => ((VelnoLin.Data.Dto.Viewsets.DescriptorLocalizationDto)o).VerboseName;
    internal static void SetDescriptorLocalizationCulture(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.DescriptorLocalizationDto)o).Culture = ((string)value);
    internal static void SetDescriptorLocalizationShortName(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.DescriptorLocalizationDto)o).ShortName = ((string)value);
    /// <summary>
    /// Rect getters return the raw double, which is then handed to WriteDoubleToWriter.
    /// </summary>
    internal static double GetRectX(object o) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).X;
    /// <summary>
    /// Rect and Size coordinates are doubles and are written at full 64-bit precision.
    /// </summary>
    internal static void WriteDoubleToWriter(double o, object writer) => ProtoBuf.ProtoWriter.WriteDouble(o, (ProtoBuf.ProtoWriter)writer);
    internal static double GetRectY(object o) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).Y;
    internal static double GetRectWidth(object o) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).Width;
    internal static double GetRectHeight(object o) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).Height;
    /// <summary>
    /// Doubles read here come back at the same precision they were written with, so Rect and Size
    /// values round-trip exactly.
    /// </summary>
    internal static double ReadDoubleFromReader(object o) => ((ProtoBuf.ProtoReader)o).ReadDouble();
    internal static void SetRectX(object o, double value) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).X = value;
    internal static void SetRectY(object o, double value) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).Y = value;
    internal static void SetRectHeight(object o, double value) => ((VelnoLin.Data.Dto.Viewsets.Rect)o).Height = value;
    internal static double GetSizeWidth(object o) => ((VelnoLin.Data.Dto.Viewsets.Size)o).Width;
    internal static void SetSizeWidth(object o, double value) => ((VelnoLin.Data.Dto.Viewsets.Size)o).Width = value;
    internal static void SetSizeHeight(object o, double value) => ((VelnoLin.Data.Dto.Viewsets.Size)o).Height = value;
    internal static object GetViewBoxFrame(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).Frame;
    internal static object GetViewBoxMediaDescriptorLogicalName(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).MediaDescriptorLogicalName;
    internal static System.Guid GetViewBoxAssociatedImageGuid(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).AssociatedImageGuid;
    /// <summary>
    /// The Rect frame is read by the shared Rect deserializer rather than field by field. The
    /// object returned is the instance the caller should then assign through SetViewBoxFrame.
    /// </summary>
    internal static object ResolveViewBoxFrame(object o, object value) => DeserializeRect(o, value);
    /// <summary>
    /// The value must be the Rect returned by ResolveViewBoxFrame or null.
    /// </summary>
    internal static void SetViewBoxFrame(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).Frame = ((VelnoLin.Data.Dto.Viewsets.Rect)value);
    internal static void SetViewBoxAnatomicRegion(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).AnatomicRegion = ((string)value);
    internal static void SetViewBoxMediaDescriptorLogicalName(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).MediaDescriptorLogicalName = ((string)value);
    internal static void SetViewBoxOrderPosition(object o, int value) => ((VelnoLin.Data.Dto.Viewsets.ViewBoxDto)o).OrderPosition = value;
    internal static object GetViewsetTotalSize(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetDto)o).TotalSize;
    /// <summary>
    /// The viewset's Size is written through the shared Size serializer, so Rect and Size values
    /// keep one encoding in all places they appear.
    /// </summary>
    internal static void ForwardViewsetSetterBj(object o, object value) => SerializeSize(o, value);
    /// <summary>
    /// Each ViewBox is written through the single ViewBox serializer that ForwardViewsetGetterDk
    /// reads back.
    /// </summary>
    internal static void ForwardViewsetSetterBk(object o, object value) => SerializeViewBoxDto(o, value);
    internal static object GetViewsetAssociatedMediaDescriptorName(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetDto)o).AssociatedMediaDescriptorName;
    /// <summary>
    /// Reading the TotalSize goes through the shared Size deserializer. Its return value is what
    /// SetViewsetTotalSize or SetViewsetTemplateTotalSize expects.
    /// </summary>
    internal static object ForwardViewsetGetterDj(object o, object value) => DeserializeSize(o, value);
    /// <summary>
    /// The value must be a Size, as produced by ForwardViewsetGetterDj.
    /// </summary>
    internal static void SetViewsetTotalSize(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetDto)o).TotalSize = ((VelnoLin.Data.Dto.Viewsets.Size)value);
    /// <summary>
    /// Each ViewBox element of a viewset is read by the shared ViewBox deserializer, so the nested
    /// layout is decoded in one place.
    /// </summary>
    internal static object ForwardViewsetGetterDk(object o, object value) => DeserializeViewBox(o, value);
    internal static void SetViewsetAssociatedMediaDescriptorName(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetDto)o).AssociatedMediaDescriptorName = ((string)value);
    /// <summary>
    /// The nested template is written through WriteViewsetTemplateDto, which is the counterpart of
    /// ReadViewsetTemplate.
    /// </summary>
    internal static void ForwardViewsetSetterBn(object o, object value) => WriteViewsetTemplateDto(o, value);
    /// <summary>
    /// The countdown is an int stored exactly as set; no range is enforced here.
    /// </summary>
    internal static int GetViewsetTemplateConfigurationExposureCountdownInSeconds(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)o).ExposureCountdownInSeconds;
    internal static bool GetViewsetTemplateConfigurationShowGuidanceImage(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)o).ShowGuidanceImage;
    internal static VelnoLin.Tools.SensorHolderSystem GetViewsetTemplateConfigurationSensorHolderSystem(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)o).SensorHolderSystem;
    /// <summary>
    /// Nested template data is read by ReadViewsetTemplate. The result has to be cast by the caller
    /// to the member type it is assigned to.
    /// </summary>
    internal static object ForwardViewsetTemplateGetterDn(object o, object value) => ReadViewsetTemplate(o, value);
    internal static void SetViewsetTemplateConfigurationExposureCountdownInSeconds(object o, int value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)o).ExposureCountdownInSeconds = value;
    internal static void SetViewsetTemplateConfigurationShowGuidanceImage(object o, bool value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)o).ShowGuidanceImage = value;
    internal static void SetViewsetTemplateConfigurationSensorHolderSystem(object o, VelnoLin.Tools.SensorHolderSystem value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateConfiguration)o).SensorHolderSystem = value;
    internal static System.DateTime GetViewsetTemplateCreationTimeStamp(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).CreationTimeStamp;
    internal static object GetViewsetTemplateAssociatedMediaDescriptorName(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).AssociatedMediaDescriptorName;
    internal static bool GetViewsetTemplateIsSystemTemplate(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).IsSystemTemplate;
    /// <summary>
    /// Template localizations are written by WriteDescriptorLocalizationDto. Its field layout must
    /// match DeserializeDescriptorLocalization.
    /// </summary>
    internal static void ForwardViewsetTemplateSetterBh(object o, object value) => WriteDescriptorLocalizationDto(o, value);
    internal static void SetViewsetTemplateCreationTimeStamp(object o, System.DateTime value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).CreationTimeStamp = value;
    internal static void SetViewsetTemplateAssociatedMediaDescriptorName(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).AssociatedMediaDescriptorName = ((string)value);
    internal static object GetViewsetTemplateTotalSize(object o) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).TotalSize;
    internal static void SetViewsetTemplateTotalSize(object o, object value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).TotalSize = ((VelnoLin.Data.Dto.Viewsets.Size)value);
    internal static void SetViewsetTemplateIsSystemTemplate(object o, bool value) => ((VelnoLin.Data.Dto.Viewsets.ViewsetTemplateDto)o).IsSystemTemplate = value;
    /// <summary>
    /// Localization entries of a template are read by the shared DescriptorLocalization
    /// deserializer.
    /// </summary>
    internal static object ForwardViewsetTemplateGetterDh(object o, object value) => DeserializeDescriptorLocalization(o, value);
    internal static object GetImpedimentKey(object o) => ((VelnoLin.Data.Dto.Operation.ImpedimentDto)o).Key;
    internal static object GetPatientCompactOperationResultValue(object o) => ((VelnoLin.Data.Dto.Operation.PatientCompactOperationResultDto)o).ResultValue;
    /// <summary>
    /// The Impediment of an operation result is written through the shared WriteImpediment routine.
    /// </summary>
    internal static void ForwardOperationSetterBo(object o, object value) => WriteImpediment(o, value);
    internal static object GetPatientPDataPathResultPDataPath(object o) => ((VelnoLin.Data.Dto.Operation.PatientPDataPathOperationResultDto)o).PDataPath;
    internal static object GetPatientPDataPathResultImpediment(object o) => ((VelnoLin.Data.Dto.Operation.PatientPDataPathOperationResultDto)o).Impediment;
    internal static void SetPatientPDataPathResultPDataPath(object o, object value) => ((VelnoLin.Data.Dto.Operation.PatientPDataPathOperationResultDto)o).PDataPath = ((string)value);
    /// <summary>
    /// The value must be an ImpedimentDto or null.
    /// </summary>
    internal static void SetPatientPDataPathResultImpediment(object o, object value) => ((VelnoLin.Data.Dto.Operation.PatientPDataPathOperationResultDto)o).Impediment = ((VelnoLin.Data.Dto.Operation.ImpedimentDto)value);
    internal static object GetRegisteredDeviceUid(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).Uid;
    internal static object GetRegisteredDeviceDisplayName(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).DisplayName;
    /// <summary>
    /// The device state is returned as its enum type. Any numeric value the enum holds is passed on
    /// unchanged.
    /// </summary>
    internal static VelnoLin.Data.Dto.DeviceRegistration.DeviceState GetRegisteredDeviceCurrentDeviceState(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).CurrentDeviceState;
    internal static object GetRegisteredDeviceExclusivelyBoundMachineNames(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).ExclusivelyBoundMachineNames;
    internal static object GetRegisteredDeviceAcceptedTakeTypes(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).AcceptedTakeTypes;
    internal static object GetRegisteredDeviceAcquisitionViewUrl(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).AcquisitionViewUrl;
    internal static object GetRegisteredDeviceDeviceStatusUrl(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).DeviceStatusUrl;
    internal static object GetRegisteredDeviceLocation(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).Location;
    /// <summary>
    /// Each UserDefinedInformation entry of a registered device is written by
    /// WriteUserDefinedInformation.
    /// </summary>
    internal static void ForwardDeviceSetterBs(object o, object value) => WriteUserDefinedInformation(o, value);
    internal static object GetRegisteredDeviceSupportedScanModes(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).SupportedScanModes;
    internal static object GetRegisteredDeviceServerThumbprint(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).ServerThumbprint;
    internal static object GetRegisteredDeviceEncryptedSecret(object o) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).EncryptedSecret;
    /// <summary>
    /// The value must be a byte array. Any other type fails at the cast before anything is written.
    /// </summary>
    internal static void WriteByteArrayToWriter(object o, object writer) => ProtoBuf.ProtoWriter.WriteBytes((byte[])o, (ProtoBuf.ProtoWriter)writer);
    internal static void SetRegisteredDeviceUid(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).Uid = ((string)value);
    internal static void SetRegisteredDeviceDisplayName(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).DisplayName = ((string)value);
    internal static void SetRegisteredDeviceCurrentDeviceState(object o, VelnoLin.Data.Dto.DeviceRegistration.DeviceState value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).CurrentDeviceState = value;
    /// <summary>
    /// The setter takes a string[]. Values gathered into a List&lt;string&gt; while reading are
    /// copied into an array before they are assigned here.
    /// </summary>
    internal static void SetRegisteredDeviceExclusivelyBoundMachineNames(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).ExclusivelyBoundMachineNames = ((string[])value);
    /// <summary>
    /// List&lt;T&gt;.CopyTo requires the target array to hold Count elements starting at index, and
    /// throws ArgumentException otherwise. GetStringListCount supplies the count used to size that
    /// array.
    /// </summary>
    internal static void CopyStringListToArray(object o, object target, int index) => ((System.Collections.Generic.List<string>)o).CopyTo((string[])target, index);
    internal static void SetRegisteredDeviceAcquisitionViewUrl(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).AcquisitionViewUrl = ((string)value);
    internal static void SetRegisteredDeviceUseWholeSpaceForAcquisitionView(object o, bool value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).UseWholeSpaceForAcquisitionView = value;
    internal static void SetRegisteredDeviceSettingsViewUrl(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).SettingsViewUrl = ((string)value);
    internal static void SetRegisteredDeviceAuthenticationUrl(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).AuthenticationUrl = ((string)value);
    internal static void SetRegisteredDeviceLocation(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).Location = ((string)value);
    /// <summary>
    /// This count is read first so the UserDefinedInformation array can be allocated at the right
    /// length before the list is copied into it.
    /// </summary>
    internal static int GetUserDefinedInformationListCount(object o) => ((System.Collections.Generic.List<VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation>)o).Count;
    /// <summary>
    /// The target array must be sized from GetUserDefinedInformationListCount, plus index, before
    /// copying. A shorter array makes CopyTo throw.
    /// </summary>
    internal static void CopyUserDefinedInformationListToArray(object o, object target, int index) => ((System.Collections.Generic.List<VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation>)o).CopyTo((VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation[])target, index);
    /// <summary>
    /// The setter receives an array, not the list used while reading. The list must be converted
    /// through CopyUserDefinedInformationListToArray before this is called, or the cast throws.
    /// </summary>
    internal static void SetRegisteredDeviceUserDefinedInformation(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).UserDefinedInformation = ((VelnoLin.Data.Dto.DeviceRegistration.UserDefinedInformation[])value);
    /// <summary>
    /// The wire type of the field just read tells the caller how the value is encoded, and so
    /// whether a nested or packed read is needed.
    /// </summary>
    internal static ProtoBuf.WireType GetReaderWireType(object o) => ((ProtoBuf.ProtoReader)o).WireType;
    /// <summary>
    /// The wire type passed in must be the one just taken from the same reader. The result decides
    /// whether another item of a repeated or packed field is still pending, so a stale wire type
    /// would end the loop too early or run past the field.
    /// </summary>
    internal static bool ReaderHasSubValue(ProtoBuf.WireType o, object reader) => ProtoBuf.ProtoReader.HasSubValue(o, (ProtoBuf.ProtoReader)reader);
    /// <summary>
    /// The array typing follows the same rule as the other list copies: the target must be a
    /// ScanMode[] with room for Count elements from index on. Any other array type fails at the
    /// cast.
    /// </summary>
    internal static void CopyScanModeListToArray(object o, object target, int index) => ((System.Collections.Generic.List<VelnoLin.Tools.Order.ScanMode>)o).CopyTo((VelnoLin.Tools.Order.ScanMode[])target, index);
    /// <summary>
    /// The setter expects a ScanMode[]. A List&lt;ScanMode&gt; collected during reading has to be
    /// copied into an array first, or the cast throws.
    /// </summary>
    internal static void SetRegisteredDeviceSupportedScanModes(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).SupportedScanModes = ((VelnoLin.Tools.Order.ScanMode[])value);
    internal static void SetRegisteredDeviceShowInSettings(object o, bool value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).ShowInSettings = value;
    internal static void SetRegisteredDeviceServerThumbprint(object o, object value) => ((VelnoLin.Data.Dto.DeviceRegistration.RegisteredDeviceInfo)o).ServerThumbprint = ((string)value);
#pragma warning restore CS1591
}
#pragma warning restore CS1591
