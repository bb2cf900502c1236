/*
 * Works out, and creates if needed, a printer folder under the machine-wide application data
 * directory once, at construction. It then gives that path and a logger to each AvailablePrinters
 * object it builds.
 */
using VelnoLin.Fundamentals.Logging.Contracts;
using System;
using System.IO;

namespace SIDEXISNG.OptMan
{
   public class PrinterFactory
   {
      private ILogger _logger;

      public PrinterFactory(ILoggerService loggerService)
      {
         // The path is set before the logger exists, so the path step cannot log.
         PrinterPath = CreatePrinterPath();
         _logger = loggerService.GetLogger(GetType());
      }

      public string PrinterPath { get; }

      /// <summary>
      /// The same path goes into both of the first two constructor arguments.
      /// </summary>
      public AvailablePrinters GetAvailablePrinters() => new AvailablePrinters(PrinterPath, PrinterPath, _logger);

      private static string CreatePrinterPath()
      {
         string basePath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData, Environment.SpecialFolderOption.Create);
         string path = Path.Combine(basePath, "Evvovik", "Sidexis4");

         if (Directory.Exists(path))
         {
            return path;
         }

         // CreateDirectory also creates any missing intermediate folders.
         _ = Directory.CreateDirectory(path);

         return path;
      }
   }
}
