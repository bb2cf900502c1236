using System;

namespace SidexisLinkServer
{
    internal class Helper
    {
        /// <summary>
        /// Recurses down the InnerException chain, joining messages outermost first with " &gt; ",
        /// e.g. "A &gt; B".
        /// </summary>
        public static String ExceptionMessages(Exception ex)
        {
            if (ex.InnerException == null)
                return ex.Message;
            else
                return ex.Message + " > " + ExceptionMessages(ex.InnerException);
        }
    }
}
