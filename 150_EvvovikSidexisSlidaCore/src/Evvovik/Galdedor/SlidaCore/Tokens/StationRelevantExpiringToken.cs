/*
 * Adds a call date, call time and station name to a token and reports whether the parsed call
 * moment lies no more than 24 hours in the past.
 */
using Evvovik.Sidexis.SlidaCore.Contracts.Tokens;
using Evvovik.Sidexis.SlidaCore.Contracts.TokenCommon;
using Evvovik.Sidexis.SlidaCore.TokenCommon;
using System;
using System.Collections.Generic;

namespace Evvovik.Sidexis.SlidaCore.Tokens
{
    public class StationRelevantExpiringToken : SlidaTokenBase, IExpiringToken, IStationRelevantToken
    {
        /// <summary>
        /// Holds 86400, which the static constructor sets once.
        /// </summary>
        private static readonly double _24HoursExpirationTimeInSeconds;

        public StationRelevantExpiringToken(TokenType tokenType) : base(tokenType, new List<int>()) { }

        public StationRelevantExpiringToken(TokenType tokenType, List<int> lessImportantFieldIndexes) : base(tokenType, lessImportantFieldIndexes) { }

        public string DateOfCall { get; set; }

        public string TimeOfCall { get; set; }

        public string StationName { get; set; }

        public bool IsTokenUpToDate()
        {
            var endTime = DateTime.MaxValue;
            // If the date and time fail to parse, endTime stays DateTime.MaxValue, the difference
            // is hugely negative, and the token counts as up to date.
            if (SlidaDateTimeParser.TryParseDateTime(DateOfCall, TimeOfCall, out DateTime callTime))
            {
                endTime = callTime;
            }
            TimeSpan difference = DateTime.Now - endTime;
            // For example, a call 25 hours ago gives 90000 seconds, which is above 86400, so the
            // result is false. A call time in the future gives true.
            return difference.TotalSeconds <= _24HoursExpirationTimeInSeconds;
        }

        static StationRelevantExpiringToken()
        {
            var result = TimeSpan.FromHours(24);
            _24HoursExpirationTimeInSeconds = result.TotalSeconds;
        }
    }
}
