/*
 * Extension methods that run a delegate and turn any exception into a value the caller supplies,
 * logging it at debug level instead of letting it propagate.
 */
using System;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace SIDEXISNG
{
    internal static class CatchAllExtensions
    {
        public static T CatchAll<T>(this Func<T> inner, T fallbackValue, ILogger logger)
        {
            try
            {
                return inner();
            }
            catch (ArgumentException)
            {
                // Any ArgumentException, subclasses included, is logged only as a missing key
                // without its details, while every other exception is logged in full.
                logger.Debug("Key not found!");
                return fallbackValue;
            }
            catch (Exception e)
            {
                logger.Debug($"Exception: {e}");
                return fallbackValue;
            }
        }

        public static T CatchAllAndProvideErrorCode<T>(this Action inner, T successReturn, T failureReturn, ILogger logger)
        {
            try
            {
                inner();
                return successReturn;
            }
            catch (Exception e)
            {
                logger.Debug($"\tException: {e}");
                return failureReturn;
            }
        }
    }
}
