using Evvovik.Sidexis.Business.Common.Contracts.Reporting;
using System.Collections.Generic;

namespace Evvovik.Sidexis.Business.Common.Reporting
{
  /// <summary>
  /// Locates a collection of <see cref="IPrintAction"/>.
  /// </summary>
  public class PrintActionLocator : IPrintActionLocator
  {
    /// <summary>
    /// Stores the sequence as given; if it is lazy, every enumeration of PrintActions evaluates it
    /// again.
    /// </summary>
    private readonly IEnumerable<IPrintAction> _printActions;

    #region Constructor

    /// <summary>
    /// Initializes a new instance of the <see cref="PrintActionLocator"/> class.
    /// </summary>
    public PrintActionLocator(IEnumerable<IPrintAction> printActions)
    {
      _printActions = printActions;
    }

    #endregion Constructor

    #region Properties

    /// <inheritdoc />
    public IEnumerable<IPrintAction> PrintActions
    {
      get
      {
        return _printActions;
      }
    }

    #endregion Properties
  }
}
