/*
 * Builds and parses the dot-separated routing keys for published notifications. GetRoutingKey
 * picks one of four private layouts, depending on whether the request has a client id and a
 * category. Each layout uses the notification's type token from GetRoutingKeyTokenFromType and
 * puts the patient guid last. GetCategoryFromRoutingKey reads the category back by its position.
 * GetPatientToken gives a patient segment that falls back to "*".
 */
using System;
using System.Collections.Generic;
using VelnoLin.Services.Notifications.Contract;

namespace VelnoLin.Services.Notifications.Connector.RabbitMq
{
    /// <summary>
    ///   Helper class to manage routing keys
    /// </summary>
    public static class RoutingKeyHelper
    {
        /// <summary>
        ///   Formats the routing key token based on the type of the notification.
        /// </summary>
        /// <param name="type"> Notification Type </param>
        /// <returns> Routing Key Token </returns>
        public static string GetRoutingKeyTokenFromType(this Type type)
        {
            // Dots in the namespace become underscores so the type token stays a single segment; a
            // type Foo in namespace A.B gives "A_B_Foo".
            var routingKey = string.Concat(type.Namespace.Replace('.', '_'), "_", type.Name);

            if (type.IsGenericType)
            {
                // A generic Name carries a backtick and arity, as in "List`1". That part is cut
                // off and replaced by the argument names, so List<int> gives
                // "System_Collections_Generic_List<Int32>". Arguments use Name only, so their
                // namespaces are dropped.
                var backTickPosition = routingKey.IndexOf('`');
                if (backTickPosition > 0)
                {
                    routingKey = routingKey.Remove(backTickPosition);
                }

                var generics = new List<string>();

                foreach (var generic in type.GenericTypeArguments)
                {
                    generics.Add(generic.Name);
                }

                routingKey = string.Concat(routingKey, "<", string.Join(",", generics), ">");
            }

            return routingKey;
        }

        /// <summary>
        ///   Get category from the Routing Key
        /// </summary>
        /// <param name="routingKey"> Routing key </param>
        /// <returns> Category </returns>
        public static string GetCategoryFromRoutingKey(string routingKey)
        {
            // The category is read as the second-last segment, which fits both layouts because the
            // guid is always last. "c1.T.news.g" and "T.news.g" both give "news", and "T..g" gives
            // "". A key with no dot makes the index -1 and throws.
            string[] split = routingKey.Split('.');
            return split[split.Length - 2];
        }

        public static string GetRoutingKey(PublishNotificationRequest request)
        {
            // A missing category still leaves an empty segment between two dots, so the category
            // stays second-last. A null patient guid prints as an empty string.
            if (string.IsNullOrEmpty(request.ClientId))
            {
                if (string.IsNullOrEmpty(request.Category))
                {
                    return GetRoutingKey(request.Notification.GetType(), request.PatientGuid);
                }

                return GetRoutingKey(request.Notification.GetType(), request.Category, request.PatientGuid);
            }

            if (string.IsNullOrEmpty(request.Category))
            {
                return GetRoutingKey(request.ClientId, request.Notification.GetType(), request.PatientGuid);
            }

            return GetRoutingKey(request.ClientId, request.Notification.GetType(),request.Category, request.PatientGuid);
        }

        /// <summary>
        //    {notificationtype}.{notificationcategory}.{patientguid}
        //    {notificationtype}..{patientguid}
        /// </summary>
        private static string GetRoutingKey(Type notificationType, object category, Guid? patientGuid)
        {
            return $"{notificationType.GetRoutingKeyTokenFromType()}.{category}.{patientGuid}";
        }


        /// <summary>
        //    {notificationtype}..{patientguid}
        /// </summary>
        private static string GetRoutingKey(Type notificationType, Guid? patientGuid)
        {
            return $"{notificationType.GetRoutingKeyTokenFromType()}..{patientGuid}";
        }

        /// <summary>
        ///  {clientid}.{notificationtype}..{patientguid}
        /// </summary>
        private static string GetRoutingKey(object clientId, Type notificationType, Guid? patientGuid)
        {
            return $"{clientId}.{notificationType.GetRoutingKeyTokenFromType()}..{patientGuid}";
        }

        /// <summary>
        ///   {clientid}.{notificationtype}.{catregory}.{patientguid}
        /// </summary>
        private static string GetRoutingKey(object clientId, Type notificationType, object category, Guid? patientGuid)
        {
            return $"{clientId}.{notificationType.GetRoutingKeyTokenFromType()}.{category}.{patientGuid}";
        }


        public static string GetPatientToken(Guid? patientGuid)
        {
            // Without a guid the segment is "*", which in a RabbitMQ topic binding matches any
            // single word.
            var patientToken = "*";
            if (patientGuid.HasValue)
            {
                patientToken = patientGuid.ToString();
            }

            return patientToken;
        }
    }
}
