/*
 * A rule over Type that creates an IReportBuilder for a print object.
 */
using VelnoLin.Tools.Extensions.RuleEvaluation;
using System;

namespace Evvovik.Sidexis.Business.Common.Contracts.Reporting
{
    public interface IReportBuilderRule: IRule<Type>
    {
        IReportBuilder CreateBuilder(object printObject);
    }
}
