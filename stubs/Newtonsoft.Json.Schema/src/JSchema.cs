// Stands in for JSchema of Newtonsoft.Json.Schema (not used here for its licence): wraps a schema
// of the served NJsonSchema package, which does the generating and validating.
using NJsonSchemaType = NJsonSchema.JsonSchema;

namespace Newtonsoft.Json.Schema
{
    /// <summary>
    /// A JSON schema.
    /// </summary>
    public class JSchema
    {
        internal JSchema(NJsonSchemaType schema)
        {
            Schema = schema;
        }

        internal NJsonSchemaType Schema { get; }

        /// <summary>
        /// The schema as JSON text.
        /// </summary>
        public override string ToString()
        {
            return Schema.ToJson();
        }
    }
}
