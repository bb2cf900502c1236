/*
 * Maps each string through a function and yields the non-null results, logging and skipping each
 * item whose call throws.
 */
using System;
using System.Collections.Generic;
using VelnoLin.Fundamentals.Logging;
using Evvovik.Api.AppServicesTools.Framework;

namespace Evvovik.Api.AppServicesTools.Framework
{
    public static class SerializationExtensions
    {
        /// <summary>
        /// Because this is an iterator, nothing here runs, not even the null check, until the
        /// result is enumerated; a null fileNames then throws NullReferenceException at the loop.
        /// </summary>
        public static IEnumerable<T> SelectSafe<T>(this IEnumerable<string> fileNames,
            Func<string, T> selectFunction) where T : class, new()
        {
            if (selectFunction == null)
            {
                LoggerService.GetInstance().GetLogger(typeof(SerializationExtensions)).Warn("SelectSafe Error - selectFunction is null");
                yield break;
            }

            foreach (var fileName in fileNames)
            {
                T result = null;
                try
                {
                    result = selectFunction(fileName);
                }
                catch (Exception ex)
                {
                    LoggerService.GetInstance().GetLogger(typeof(SerializationExtensions)).Warn(string.Format("SelectSafe - Error while executing function{0} on item {1}: {2}", selectFunction.Method?.Name, fileName, ex.Message));
                }

                // Items whose function returned null or threw are dropped, so the output may be
                // shorter than the input.
                if (!Equals(result, null))
                {
                    yield return result;
                }
            }
        }
    }
}
