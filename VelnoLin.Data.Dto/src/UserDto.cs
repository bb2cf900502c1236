using System;
using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    /// <summary>
    /// A user with the roles it holds.
    /// </summary>
    public class UserDto : DtoStandardBase
    {
        public virtual string FirstName { get; set; }

        public virtual string LastName { get; set; }

        public virtual string Degree { get; set; }

        public virtual bool IsActive { get; set; }

        /// <summary>
        /// This is an IEnumerable and may be lazy. Copy it into a list before reading it more than
        /// once.
        /// </summary>
        public virtual IEnumerable<RoleDto> Roles { get; set; }

        public virtual bool IsVisible { get; set; }

        public virtual string Password { get; set; }
    }
}
