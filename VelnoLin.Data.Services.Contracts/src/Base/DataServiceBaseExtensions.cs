using System.Collections.Generic;
using VelnoLin.Data.Dto.Base;

namespace VelnoLin.Data.Services.Contracts.Base
{
    public static class DataServiceBaseExtensions
    {
        /// <summary>
        /// All records: the first page, sized to hold every record.
        /// </summary>
        public static List<TDto> GetAll<TDto>(this IDataServiceBase<TDto> dataService)
            where TDto : DtoBase
        {
            return dataService.GetAll(0, int.MaxValue);
        }
    }
}
