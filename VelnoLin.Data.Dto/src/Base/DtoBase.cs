using System;
using System.Collections.Generic;

namespace VelnoLin.Data.Dto.Base
{
    /// <summary>
    /// Root of the stored records: Key is the database id, 0 for a record not yet stored.
    /// </summary>
    public class DtoBase
    {
        public virtual int Key { get; set; }
    }
}
