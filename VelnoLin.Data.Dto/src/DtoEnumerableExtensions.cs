using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Dto
{
    public static class DtoEnumerableExtensions
    {
        /// <summary>
        /// Wraps a single record into a sequence of that one record (e.g. the one role of a user).
        /// </summary>
        public static IEnumerable<TDto> AsEnumerable<TDto>(this TDto dto) where TDto : DtoBase
        {
            yield return dto;
        }
    }
}
