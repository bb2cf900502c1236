/*
 * Builds the full path of an executable expected in the running assembly's folder. The file name
 * comes from the optManSettings config section, or from a built-in default.
 */
using VelnoLin.Tools.Extensions;
using System.Collections.Specialized;
using System.Configuration;
using System.IO;
using System.Reflection;

namespace SIDEXISNG.OptMan.Util
{
   public class OptManHelper
   {
      public static string GetSidexisPath()
      {
         string name = string.Empty;

         NameValueCollection section = (NameValueCollection)ConfigurationManager.GetSection("optManSettings");
         if (section != null)
         {
            name = section["SidexisName"];
         }

         // This catches both a missing section and an absent or empty SidexisName key.
         if (name.IsNullOrEmpty())
         {
            name = "Sidexis4.exe";
         }

         return Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), name);
      }
   }
}
