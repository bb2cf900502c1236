/*
 * Maps string settings from an older configuration format onto current enum options. When a value
 * cannot be mapped, it returns the caller's fallback instead of throwing.
 */
using Evvovik.Sidexis.Business.Common.Contracts.Configuration.Slida;
using System;

namespace SIDEXISNG.OptMan.Util
{
   public abstract class SlidaXGToSidexis4Converter
   {
      public static SlidaExportOption TryConvertSlidaExportOption(string receiveVolumeXg, SlidaExportOption fallbackValue)
      {
         SlidaExportOption result;
         try
         {
            // int.Parse throws on null, non-numeric or out-of-range text, and the catch below
            // turns that into the fallback. For example, "1" gives Automatic, "7" takes the
            // default branch, and "x" throws.
            int parsedInt = int.Parse(receiveVolumeXg);
            switch (parsedInt)
            {
               case 0:
               {
                  result = SlidaExportOption.Manual;
                  break;
               }
               case 1:
               {
                  result = SlidaExportOption.Automatic;
                  break;
               }
               case 2:
               {
                  result = SlidaExportOption.EventLog;
                  break;
               }
               default:
               {
                  result = fallbackValue;
                  break;
               }
            }
         }
         catch (Exception)
         {
            result = fallbackValue;
         }

         return result;
      }
      
      public static Slida3DExportFileFormatOption TryConvertSlida3DExportFileFormatOption(string dicomDir, Slida3DExportFileFormatOption fallbackValue)
      {
         Slida3DExportFileFormatOption result;
         try
         {
            // Name matching ignores case. A numeric string also parses, even one with no defined
            // member, because Enum.Parse accepts numbers without checking them.
            result = (Slida3DExportFileFormatOption)Enum.Parse(typeof(Slida3DExportFileFormatOption), dicomDir, ignoreCase: true);
         }
         catch (Exception)
         {
            // Null, empty or unknown names throw and end up here.
            result = fallbackValue;
         }

         return result;
      }
   }
}
