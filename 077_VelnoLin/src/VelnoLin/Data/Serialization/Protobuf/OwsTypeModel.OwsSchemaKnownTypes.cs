using ProtoBuf.Meta;
using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Serialization.Protobuf
{
    public sealed partial class OwsTypeModel : TypeModel
    {
        internal static OwsTypeModel Instance;
        /// <summary>
        /// Each type's number is its fixed identifier in the binary format, so changing or reusing
        /// a number breaks reading previously written records. A duplicate type key makes the
        /// initializer throw when the class is first used. AuthenticationDto is registered as an
        /// open generic.
        /// </summary>
        static readonly Dictionary<System.Type, int> knownTypes = new Dictionary<Type, int>
        {
            { typeof(OwsSchemaDto), 0 },
            { typeof(FieldInfoDto), 1 },
            { typeof(LocaleInfoDto), 2 },
            { typeof(BranchDto), 3 },
            { typeof(ThreadDto), 4 },
            { typeof(CommitDto), 5 },
            { typeof(ObjectHeaderDto), 6 },
            { typeof(PatchDto), 7 },
            { typeof(BranchPointerDto), 8 },
            { typeof(TagDto), 9 },
            { typeof(TagPointerDto), 10 },
            { typeof(AuthenticationDto<>), 11 }
        };
    }
}
