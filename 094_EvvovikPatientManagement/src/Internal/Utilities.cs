/*
 * Formats dates as short text, with null and the extreme dates as empty strings, and runs async
 * work that never throws: cancellation and disposal are dropped silently, other exceptions are
 * logged as warnings, and the generic form then returns a fallback.
 */
using System;
using System.Threading.Tasks;
using VelnoLin.Fundamentals.Logging.Contracts;

namespace Evvovik.PatientManagement.Internal;

internal static class Utilities
{
   public static string ConvertToString(DateTime? date)
   {
      DateTime minDateTime = DateTime.MinValue;
      // Comparison is on culture-formatted text, so any time on the first or last representable
      // day also gives an empty string.
      string csSqlMinDate  = minDateTime.ToShortDateString();
      DateTime maxDateTime = DateTime.MaxValue;
      string csSqlMaxDate  = maxDateTime.ToShortDateString();

      if (date == null) return string.Empty;

      string dateString = date.Value.ToShortDateString();
      return (dateString.Equals(csSqlMinDate) || dateString.Equals(csSqlMaxDate)) ? string.Empty : dateString;
   }

   public static async Task ExecuteProtectedAsync(Func<Task> taskFactory, ILogger logger, string operationName)
   {
      try
      {
         Task task = taskFactory.Invoke();
         // A factory that returns null means nothing to await.
         if (task == null) return;
         await task.ConfigureAwait(false);
      }
      catch (OperationCanceledException)
      {
      }
      catch (ObjectDisposedException)
      {
      }
      catch (Exception ex)
      {
         logger.Warn("Exception occurred during execution of '" + operationName + "'", ex);
      }
   }

   public static async Task<TValue> ExecuteProtectedAsync<TValue>(Func<Task<TValue>> taskFactory, ILogger logger, string operationName, TValue fallbackValue = default)
   {
      try
      {
         // A null factory or task throws NullReferenceException here, which the last catch logs.
         return await (taskFactory?.Invoke()).ConfigureAwait(false);
      }
      catch (OperationCanceledException)
      {
      }
      catch (ObjectDisposedException)
      {
      }
      catch (Exception ex)
      {
         logger?.Warn("Exception occurred during execution of '" + operationName + "'", ex);
      }

      // Reached after any caught exception.
      return fallbackValue;
   }
}
