using System;

namespace Evvovik.Sidexis.SlidaCore.Contracts.Tokens
{
    /// <summary>
    /// A token that is only valid for a while after its call date and time.
    /// </summary>
    public interface IExpiringToken : ISlidaToken
    {
        string DateOfCall { get; set; }

        string TimeOfCall { get; set; }

        /// <summary>
        /// False once the token is older than its validity.
        /// </summary>
        bool IsTokenUpToDate();
    }

    /// <summary>
    /// A token addressed to one station.
    /// </summary>
    public interface IStationRelevantToken : ISlidaToken
    {
        string StationName { get; set; }
    }

    /// <summary>
    /// A token that could not be read; it keeps its raw content.
    /// </summary>
    public interface IUnknownToken : ISlidaToken
    {
        byte[] Content { get; }

        string ParsingError { get; }
    }

    /// <summary>
    /// A token that could not be processed, with the reason.
    /// </summary>
    public interface IDefectToken : ISlidaToken
    {
        ISlidaToken Token { get; }

        string ErrorMessage { get; }
    }

    /// <summary>
    /// A token that carries the dose area product of an exposure for the x-ray book.
    /// </summary>
    public interface IXrayBookToken : ISlidaToken
    {
        string DoseAreaProduct { get; set; }
    }
}
