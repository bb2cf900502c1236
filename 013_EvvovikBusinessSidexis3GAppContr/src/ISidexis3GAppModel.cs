/*
 * Contract exposing an image Uri and a settable graphics-card-sufficiency flag.
 */
using System;

namespace Evvovik.Business.Sidexis3GApp.Contracts
{
  public interface ISidexis3GAppModel
  {
    Uri ImageUri { get; }
    bool IsGraphicsCardSufficient { get; set; }
  }
}
