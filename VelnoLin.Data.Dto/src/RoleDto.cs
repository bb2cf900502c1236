using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A user role.
    /// </summary>
    public class RoleDto : DtoStandardBase
    {
        public virtual string RoleName { get; set; }

        /// <summary>
        /// The flag is only carried here. Nothing in this class acts on it.
        /// </summary>
        public virtual bool IsVisible { get; set; }
    }
}
