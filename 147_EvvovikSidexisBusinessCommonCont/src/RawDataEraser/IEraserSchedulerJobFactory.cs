using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Contracts.RawDataEraser
{
    public interface IEraserSchedulerJobFactory
    {
        /// <summary>
        /// Creates new jobs or deletes obsolete jobs in case of new eraser settings.
        /// </summary>
        List<IEraserJob> GetJobs();
    }
}
