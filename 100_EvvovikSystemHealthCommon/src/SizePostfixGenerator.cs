/*
 * Formats byte counts by removing trailing groups of three zeros and adding the matching unit
 * suffix, using powers of 1000. A group is removed only when the digits end in exactly "000", so
 * 2000000 becomes "2mb" but 1500 stays "1500". The suffix never goes past gigabytes, so
 * 5000000000000 becomes "5000gb".
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Evvovik.SystemHealth.Common
{
    public static class SizePostfixGenerator
    {
        public static string ToStringWithShortPostfix(this int number)
        {
            return ToStringWithShortPostfix((long)number);
        }

        public static string ToStringWithLongPostfix(this int number)
        {
            return ToStringWithLongPostfix((long)number);
        }

        public static string ToStringWithShortPostfix(this long number)
        {
            var postfix = new[] { "", "kb", "mb", "gb" };
            return ToStringWithPostfix(number, postfix);
        }

        public static string ToStringWithLongPostfix(this long number)
        {
            var postfix = new[] { " bytes", " kilobytes", " megabytes", " gigabytes" };
            var ret = ToStringWithPostfix(number, postfix);

            // A value of exactly one becomes singular: "1 megabytes" loses its last character and
            // becomes "1 megabyte", and "1 bytes" becomes "1 byte". "10 bytes" starts with "10",
            // so it is left as it is.
            if (ret.Substring(0, 2) != "1 ")
            {
                return ret;
            }
            
            return ret.Substring(0, ret.Length - 1);
        }
        
        private static string ToStringWithPostfix(long number, IList<string> postfixes)
        {
            var ret = number.ToString();
            var counter = 0;

            while (CanHaveNextPostfix(ret, counter, postfixes.Count))
            {
                ret = ret.Substring(0, ret.Length - 3);
                counter++;
            }

            return ret + postfixes[counter];
        }

        private static bool CanHaveNextPostfix(string str, int counter, int maxcounter)
        {
            // A string of three digits or fewer cannot lose a group, so at least one digit always
            // stays in front of the suffix.
            if (str.Length <= 3)
            {
                return false;
            }

            if (str.Substring(str.Length-3, 3) != "000")
            {
                return false;
            }

            // Stops one short of the array length, so counter remains a valid index into
            // postfixes.
            return counter + 1 < maxcounter;
        }
    }
}
