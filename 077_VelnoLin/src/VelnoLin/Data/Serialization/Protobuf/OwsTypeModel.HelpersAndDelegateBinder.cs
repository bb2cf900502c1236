using System;
using System.Reflection;
using ProtoBuf.Meta;
using VelnoLin.Data.Dto.DeviceRegistration;
using VelnoLin.Tools.Extensions.Query.Contracts;
using VelnoLin.Tools.Order;
using VelnoLin.Tools.Extensions.Media;
using VelnoLin.Tools;
using VelnoLin.Tools.Extensions.Query;
using VelnoLin.Data.Dto.Media;
using ProtoBuf;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        /// <summary>
        /// Both arguments are cast without checks, so a caller passing anything other than a byte
        /// array and a ProtoReader gets an InvalidCastException.
        /// </summary>
        internal static object AppendBytesValue(object o, object @as)
        {
            return ProtoReader.AppendBytes((byte[])o, (ProtoReader)@as);
        }

        /// <summary>
        /// The array is stored as given, so the device info and the caller share the same buffer.
        /// </summary>
        internal static void SetEncryptedSecret(object o, object @as)
        {
            ((RegisteredDeviceInfo)o).EncryptedSecret = (byte[])@as;
        }

        internal static object GetInformationKey(object o)
        {
            return ((UserDefinedInformation)o).Key;
        }

        internal static object GetInformationValue(object o)
        {
            return ((UserDefinedInformation)o).Value;
        }

        internal static void SetInformationValue(object o, object @as)
        {
            ((UserDefinedInformation)o).Value = (string)@as;
        }

        internal static void ForwardWriteAndQueryList(object o, object @as)
        {
            WriteAndQueryList(o, @as);
        }

        internal static void ForwardThrowUnexpectedOrQueryListSubtype(object o, object @as)
        {
            ThrowUnexpectedOrQueryListSubtype(o, @as);
        }

        internal static void ForwardWriteDtoPolymorphic(object o, object @as)
        {
            WriteDtoPolymorphic(o, @as);
        }

        internal static void ForwardWriteDto(object o, object @as)
        {
            WriteDto(o, @as);
        }

        internal static void ForwardWriteFindingDto(object o, object @as)
        {
            WriteFindingDto(o, @as);
        }

        internal static void ForwardWriteQualityCheckStandard(object o, object @as)
        {
            WriteQualityCheckStandard(o, @as);
        }

        /// <summary>
        /// The enum overloads pass the value to the matching Write overload, which overload
        /// resolution picks from the enum's static type.
        /// </summary>
        internal static void WriteQueryOperator(QueryOperator o, object @as)
        {
            Write(o, @as);
        }

        internal static void WriteOrderState(OrderState o, object @as)
        {
            Write(o, @as);
        }

        internal static void WriteOrderExecutionMode(OrderExecutionMode o, object @as)
        {
            Write(o, @as);
        }

        internal static void WriteMediaCategory(MediaCategory o, object @as)
        {
            Write(o, @as);
        }

        internal static void WriteMediaClassification(MediaClassification o, object @as)
        {
            Write(o, @as);
        }

        internal static void WriteSex(Sex o, object @as)
        {
            Write(o, @as);
        }

        internal static void WriteQueryListType(QueryListType o, object @as)
        {
            Write(o, @as);
        }

        internal static void ForwardWriteOrderBy(object o, object @as)
        {
            WriteOrderBy(o, @as);
        }

        internal static void ForwardWriteOrderBy2(object o, object @as)
        {
            WriteOrderBy2(o, @as);
        }

        internal static void WriteQueryOrderType(QueryOrderType o, object @as)
        {
            Write(o, @as);
        }

        internal static void ForwardWriteNestedObject(object o, object @as)
        {
            WriteNestedObject(o, @as);
        }

        internal static void WriteMediaState(MediaState o, object @as)
        {
            Write(o, @as);
        }

        internal static void ForwardWriteTypedObject(object o, object @as)
        {
            WriteTypedObject(o, @as);
        }

        internal static void ForwardWriteXGVolumeInfoDto(object o, object @as)
        {
            WriteXGVolumeInfoDto(o, @as);
        }

        internal static void ForwardSerializeRect(object o, object @as)
        {
            SerializeRect(o, @as);
        }

        internal static void ForwardWriteViewsetFields(object o, object @as)
        {
            WriteViewsetFields(o, @as);
        }

        internal static void ForwardWriteTemplateConfiguration(object o, object @as)
        {
            WriteTemplateConfiguration(o, @as);
        }

        internal static void WriteDeviceState(DeviceState o, object @as)
        {
            Write(o, @as);
        }

        /// <summary>
        /// The ReadField and WriteField methods take untyped object arguments and only forward to
        /// the matching read or write routine. Each keeps a fixed signature so it can be bound as a
        /// delegate target.
        /// </summary>
        internal static object ForwardReadOrQueryList(object o, object @as)
        {
            return ReadOrQueryList(o, @as);
        }

        internal static object ForwardReadDto(object o, object @as)
        {
            return ReadDto(o, @as);
        }

        internal static object ForwardReadHardwareComponent(object o, object @as)
        {
            return ReadHardwareComponent(o, @as);
        }

        internal static object ForwardReadQualityCheckSlimDto(object o, object @as)
        {
            return ReadQualityCheckSlimDto(o, @as);
        }

        internal static object ForwardDeserializeMediaBaseQualityCheckRelationship(object o, object @as)
        {
            return DeserializeMediaBaseQualityCheckRelationship(o, @as);
        }

        internal static object ForwardReadQualityCheckDto(object o, object @as)
        {
            return ReadQualityCheckDto(o, @as);
        }

        internal static object ForwardDeserializeQualityCheckStandard(object o, object @as)
        {
            return DeserializeQualityCheckStandard(o, @as);
        }

        internal static object ForwardReadRoleDto(object o, object @as)
        {
            return ReadRoleDto(o, @as);
        }

        internal static object ForwardReadQueryElement(object o, object @as)
        {
            return Read(o, @as);
        }

        internal static object ForwardReadQueryList(object o, object @as)
        {
            return ReadQueryList(o, @as);
        }

        internal static object ForwardReadOrderBy(object o, object @as)
        {
            return ReadOrderBy(o, @as);
        }

        internal static object ForwardReadPatientImagePathInfo(object o, object @as)
        {
            return ReadPatientImagePathInfo(o, @as);
        }

        internal static object ForwardReadPatientSliderData(object o, object @as)
        {
            return ReadPatientSliderData(o, @as);
        }

        internal static object ForwardReadXGVolumeInfoDto(object o, object @as)
        {
            return ReadXGVolumeInfoDto(o, @as);
        }

        internal static object ForwardDeserializeViewset(object o, object @as)
        {
            return DeserializeViewset(o, @as);
        }

        internal static object ForwardReadViewsetTemplateConfiguration(object o, object @as)
        {
            return ReadViewsetTemplateConfiguration(o, @as);
        }

        internal static object ForwardReadImpediment(object o, object @as)
        {
            return ReadImpediment(o, @as);
        }

        internal static object ForwardReadPatientPDataPathOperationResult(object o, object @as)
        {
            return ReadPatientPDataPathOperationResult(o, @as);
        }

        internal static object ForwardDeserializeDeviceInfo(object o, object @as)
        {
            return DeserializeDeviceInfo(o, @as);
        }

        internal static object ForwardReadUserDefinedInformation(object o, object @as)
        {
            return ReadUserDefinedInformation(o, @as);
        }

        /// <summary>
        /// Each enum reader returns what Read produces for that enum type. The incoming value is
        /// passed along as the default for that read.
        /// </summary>
        internal static QueryOperator ReadQueryOperator(QueryOperator o, object @as)
        {
            return Read(o, @as);
        }

        internal static OrderState ReadOrderState(OrderState o, object @as)
        {
            return Read(o, @as);
        }

        internal static OrderExecutionMode ReadOrderExecutionMode(OrderExecutionMode o, object @as)
        {
            return Read(o, @as);
        }

        internal static MediaCategory ReadMediaCategory(MediaCategory o, object @as)
        {
            return Read(o, @as);
        }

        internal static MediaClassification ReadMediaClassification(MediaClassification o, object @as)
        {
            return Read(o, @as);
        }

        internal static Sex ReadSex(Sex o, object @as)
        {
            return Read(o, @as);
        }

        internal static QueryListType ReadQueryListType(QueryListType o, object @as)
        {
            return Read(o, @as);
        }

        internal static QueryOrderType ReadQueryOrderType(QueryOrderType o, object @as)
        {
            return Read(o, @as);
        }

        internal static MediaState ReadMediaState(MediaState o, object @as)
        {
            return Read(o, @as);
        }

        internal static DeviceState ReadDeviceState(DeviceState o, object @as)
        {
            return Read(o, @as);
        }

        /// <summary>
        /// These two calls run the same initializers in the same order as DelegateBinder, runtime
        /// types first, then the protobuf schema.
        /// </summary>
        internal static void InitializeModelTypes()
        {
            RuntimeInitializer.Initialize();
        }

        internal static void InitializeModelCore()
        {
            ProtobufSchemaSetup.Initialize();
        }
    }
}

namespace App.Reflection.Binding
{
    internal class DelegateBinder
    {
        internal static Module AssemblyModule;

        internal static DelegateBinder Instance;

        internal static void BindTypeDelegates(int typemdt)
        {
            // Adding 33554432 (0x02000000, the TypeDef table prefix in metadata tokens) turns a
            // bare row number into a type token, so typemdt 5 resolves token 0x02000005 in this
            // assembly's manifest module.
            Type o = ResolveType2(AssemblyModule, 33554432 + typemdt);
            // GetFields returns only public fields, and every one of them gets a delegate. A
            // public field whose token has no matching method makes the whole binding fail
            // partway, leaving earlier fields already set.
            FieldInfo[] fields = o.GetFields();
            for (int i = 0; i < fields.Length; i++)
            {
                FieldInfo @as = fields[i];
                // A field token carries table prefix 0x04; adding 100663296 (0x06000000) gives
                // prefix 0x0A with the same row, so field token 0x04000007 becomes 0x0A000007. The
                // cast requires that token to resolve to a method.
                MethodInfo method = (MethodInfo)ResolveMethodHandle(AssemblyModule, GetMetadataToken(@as) + 100663296);
                // SetValue with a null target only works because the fields are static.
                // Delegate.CreateDelegate takes the resolved type o as the delegate type, so the
                // method's signature must match it or the call throws.
                @as.SetValue(null, (MulticastDelegate)CreateDelegateFromMethod(o, method));
            }
        }

        /// <summary>
        /// Each instance runs both initializers again, after the static constructor has already run
        /// them once.
        /// </summary>
        public DelegateBinder()
        {
            InitializeRuntimeTypes();
            InitializeRuntimeCore();
        }

        /// <summary>
        /// Both initializers run before AssemblyModule is assigned, so they must not call
        /// BindTypeDelegates. Any exception here makes the type unusable for the rest of the
        /// process.
        /// </summary>
        static DelegateBinder()
        {
            InitializeRuntimeTypes();
            InitializeRuntimeCore();
            // All tokens in BindTypeDelegates are resolved against this module, so the bound type
            // and its target methods must live in this assembly.
            AssemblyModule = (Module)GetManifestModule(typeof(DelegateBinder).Assembly);
        }

        internal static Type ResolveType2(object o, int @as)
        {
            return ((Module)o).ResolveType(@as);
        }

        internal static int GetMetadataToken(object o)
        {
            return ((MemberInfo)o).MetadataToken;
        }

        internal static object ResolveMethodHandle(object o, int @as)
        {
            return ((Module)o).ResolveMethod(@as);
        }

        internal static object CreateDelegateFromMethod(Type o, object @as)
        {
            return Delegate.CreateDelegate(o, (MethodInfo)@as);
        }

        /// <summary>
        /// Instance is never assigned in this class, so this stays true until other code sets it.
        /// </summary>
        internal static bool IsInstanceMissing()
        {
            return Instance == null;
        }

        internal static DelegateBinder GetInstance()
        {
            return Instance;
        }

        internal static void InitializeRuntimeTypes()
        {
            RuntimeInitializer.Initialize();
        }

        internal static void InitializeRuntimeCore()
        {
            ProtobufSchemaSetup.Initialize();
        }

        internal static object GetManifestModule(object o)
        {
            return ((Assembly)o).ManifestModule;
        }

        internal delegate void ObjectAction(object o);
    }
}
