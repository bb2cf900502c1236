/*
 * Holds the RabbitMQ exchange type names as constants and exposes all four through one shared
 * array.
 */
using System.Collections.Generic;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    public abstract class ExchangeType
    {
        public const string Direct = "direct";
        public const string Fanout = "fanout";
        public const string Headers = "headers";
        public const string Topic = "topic";

        private static readonly string[] _all = new string[] { Fanout, Direct, Topic, Headers };

        /// <summary>
        /// Returns that same array on every call, not a copy.
        /// </summary>
        public static ICollection<string> All()
        {
            return _all;
        }
    }
}
