/*
 * Pairs a context type with a factory for builders of that context. IsMatching accepts any type
 * assignable to TContext, and CreateBuilder makes a new builder and sets the print object as its
 * context.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using VelnoLin.Tools.Extensions.RuleEvaluation;
using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using System;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  public class ReportBuilderRule<TContext, TBuilder> : IReportBuilderRule, IRule<Type>
    where TBuilder : IReportBuilderInternal<TContext>
  {
    protected readonly Func<TBuilder> _reportBuilderFactory;

    #region Constructor

    public ReportBuilderRule(Func<TBuilder> reportBuilderFactory)
    {
      _reportBuilderFactory = reportBuilderFactory;
    }

    #endregion Constructor

    #region Methods

    /// <inheritdoc />
    public bool IsMatching(Type inputToMatch)
    {
      return typeof(TContext).IsAssignableFrom(inputToMatch);
    }

    /// <inheritdoc />
    public IReportBuilder CreateBuilder(object printObject)
    {
      var builder = _reportBuilderFactory.Invoke();
      // This cast throws InvalidCastException when printObject is not a TContext, so a match
      // through IsMatching on its type should come first.
      builder.Context = (TContext)printObject;
      return builder;
    }

    #endregion Methods

  }
}
