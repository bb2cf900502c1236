// Stands in for JSchemaGenerator of Newtonsoft.Json.Schema (not used here for its licence):
// generates the schema of a .NET type with the served NJsonSchema package (properties marked
// [Required] are required).
using System;
using NJsonSchemaType = NJsonSchema.JsonSchema;

namespace Newtonsoft.Json.Schema.Generation
{
    /// <summary>
    /// Generates JSON schemas from .NET types.
    /// </summary>
    public class JSchemaGenerator
    {
        /// <summary>
        /// The schema of the given type.
        /// </summary>
        public JSchema Generate(Type type)
        {
            return new JSchema(NJsonSchemaType.FromType(type));
        }
    }
}
