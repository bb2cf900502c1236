using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace SidexisLinkServer.API
{
    public static class ApiHelpers
    {
        /// <summary>
        /// Code holds the numeric HTTP value, for example HttpStatusCode.NotFound gives 404.
        /// </summary>
        public static global::SidexisLinkServer.API_Types.Status CreateStatus(System.Net.HttpStatusCode status, string message)
        {
            return new global::SidexisLinkServer.API_Types.Status()
            {
                Code = (int)status,
                Message = message
            };
        }
        /// <summary>
        /// Creates a serialized status result
        /// </summary>
        /// <param name="status">The status code for this result</param>
        /// <param name="message">A status message</param>
        /// <returns>A serialized JSON string containing the result data</returns>
        public static string CreateStatusResult(System.Net.HttpStatusCode status, string message)
        {
            var result = new global::SidexisLinkServer.API_Types.StatusResponse()
            {
                Status = CreateStatus(status, message)
            };
            return CreateResultString<global::SidexisLinkServer.API_Types.StatusResponse>(result);
        }
        /// <summary>
        /// Creates a serialized status result
        /// </summary>
        /// <param name="status">The status code for this result</param>
        /// <param name="message">A status message</param>
        /// <returns>A serialized JSON string containing the result data</returns>
        public static string CreateStatusResult(int status, string message)
        {
            var result = new global::SidexisLinkServer.API_Types.StatusResponse()
            {
                Status = new global::SidexisLinkServer.API_Types.Status()
                {
                    Code = status,
                    Message = message
                }
            };
            return CreateResultString<global::SidexisLinkServer.API_Types.StatusResponse>(result);
        }
        /// <summary>
        /// Creates the result from an object
        /// </summary>
        /// <typeparam name="T">The type of the object</typeparam>
        /// <param name="value">The object value</param>
        /// <returns>A serialized string containing the result</returns>
        public static string CreateResultString<T>(T value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }
        public static string SecureSpaces(string path)
        {
            // Null and empty both come back as an empty string.
            if (string.IsNullOrEmpty(path)) return string.Empty;
            // Quotes the path only when it has a space, so it can be passed as a single
            // command-line argument; an already-quoted path gets quoted again.
            if (path.Contains(" ")) return "\"" + path + "\"";
            return path;
        }
        /// <summary>
        /// Builds a log-ready copy of the request text with patient fields replaced by "...". The
        /// request itself is not modified.
        /// </summary>
        public static string AnonymizerRequest(dynamic jsonRequest)
        {
            var anonymization = jsonRequest.ToString();
            // Masking runs whether or not a first or last name is present, so card id, birth
            // date and insurance number are masked as well.
            if (anonymization != null)
            {
                //Perform replacements
                var re = Regex.Split(anonymization, "\r\n");
                List<string> updatedString = new List<string>();
                foreach (var row in re)
                {
                    // Replacement works line by line, so it relies on ToString() putting one
                    // property per line with CRLF breaks; on any other layout no row matches and
                    // the text is returned unchanged.
                    if (row.Contains("LastName\""))
                    {
                        // The whole row is replaced with a fixed two-space indent and a trailing
                        // comma, whatever the original indent or value was.
                        updatedString.Add("  \"LastName\": \"...\",");
                        continue;
                    }
                    if (row.Contains("FirstName\""))
                    {
                        updatedString.Add("  \"FirstName\": \"...\",");
                        continue;
                    }
                    if (row.Contains("PatientCardId\""))
                    {
                        updatedString.Add("  \"PatientCardId\": \"...\",");
                        continue;
                    }
                    // Must stay after the PatientCardId test: a "PatientCardId" row also contains
                    // "CardId\"" and would otherwise be masked under the shorter key.
                    if (row.Contains("CardId\""))
                    {
                        updatedString.Add("  \"CardId\": \"...\",");
                        continue;
                    }
                    if (row.Contains("DateOfBirth\""))
                    {
                        updatedString.Add("  \"DateOfBirth\": \"...\",");
                        continue;
                    }
                    if (row.Contains("BirthDate\""))
                    {
                        updatedString.Add("  \"BirthDate\": \"...\",");
                        continue;
                    }
                    if (row.Contains("InsuranceNumber\""))
                    {
                        updatedString.Add("  \"InsuranceNumber\": \"...\",");
                        continue;
                    }
                    if (row.Contains("Sex\""))
                    {
                        updatedString.Add("  \"Sex\": \"...\",");
                        continue;
                    }
                    updatedString.Add(row);
                }

                anonymization = string.Join("\r\n", updatedString);
            }
            return anonymization;
        }

        /// <summary>
        /// Converts fron url smiple hashed GUID and hash
        /// </summary>
        public static System.Guid ConvertFromHashedId(string guidAndHashValue)
        {
            Guid result = Guid.Empty;
            // Expects "guid_hash". The hash part is never checked; only the part count matters, so
            // "a_b_c" gives Guid.Empty.
            string[] parts = guidAndHashValue.Split('_');
            if (parts.Length == 2)
            {
                // Guid.Parse throws FormatException when the first part is not a GUID; it does not
                // fall back to Guid.Empty.
                result = Guid.Parse(parts[0]);
            }
            return result;
        }

        /// <summary>
        /// Gets all target images in viewset
        /// </summary>
        public static List<string> AssociatedImagesInViewset (Evvovik.Api.AppServices.V4.Types.Media.ViewsetInstanceInfo viewsetInfo)
        {
            List<string> viewsetImages = new List<string>();

            // Gives one entry per viewbox, in viewbox order; duplicate images are kept.
            foreach (var viewbox in viewsetInfo.Viewboxes)
            {
                viewsetImages.Add(viewbox.AssociatedImage.ToString());
            }
            return viewsetImages;
        }
    }
}
