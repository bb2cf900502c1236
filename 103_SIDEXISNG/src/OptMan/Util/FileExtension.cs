/*
 * String constants for INI and XML file extensions, each with its leading dot.
 */
namespace SIDEXISNG.OptMan.Util
{
   public static class FileExtension
   {
      public const string IniFile = ".ini";

      public const string XmlFile = ".xml";
   }
}
