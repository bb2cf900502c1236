// Stands in for SchemaExtensions of Newtonsoft.Json.Schema (not used here for its licence):
// validates a token with the served NJsonSchema package.
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// Validation of JSON tokens against a schema.
    /// </summary>
    public static class SchemaExtensions
    {
        /// <summary>
        /// True when the token matches the schema; otherwise false with one message per error.
        /// </summary>
        public static bool IsValid(this JToken source, JSchema schema, out IList<string> errorMessages)
        {
            errorMessages = schema.Schema.Validate(source).Select(error => error.ToString()).ToList();
            return errorMessages.Count == 0;
        }
    }
}
