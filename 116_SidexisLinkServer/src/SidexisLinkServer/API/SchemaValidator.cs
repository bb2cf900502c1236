/*
 * Checks incoming JSON commands against schemas generated from the request types, looked up by
 * command name. Init builds the map from name to schema and must run before IsValidCommand or
 * DumpSchema, which read it under a shared lock. IsValidCommand finds the schema from the
 * command's CmdClass value, then validates the whole object. On failure it returns false with a
 * message naming the command, the errors and the raw command text.
 */
namespace SidexisLinkServer.API {
    #region

    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;
    using Newtonsoft.Json.Schema;
    using Newtonsoft.Json.Schema.Generation;
    using global::SidexisLinkServer.API_Types;

    #endregion

    public class SchemaValidator {
        #region Fields

        private readonly object _lock = new object();

        /// <summary>
        /// Keyed by the names of the ValidCommands enum members with the default ordinal comparer,
        /// so CmdClass must match a name exactly, including case.
        /// </summary>
        private Dictionary<string, JSchema> _apiSchema;

        #endregion

        #region Public Methods and Operators

        public void Init() {
            var schemaGenerator = new JSchemaGenerator();

            this._apiSchema = new Dictionary<string, JSchema> {
                {
                    ApiCommands.ValidCommands.GetVersion.ToString(),
                    schemaGenerator.Generate(typeof(API_Types.GetVersion))
                },
                {
                    ApiCommands.ValidCommands.GetPatientList.ToString(),
                    schemaGenerator.Generate(typeof(API_Types.GetPatientList))
                },
                {
                    ApiCommands.ValidCommands.GetMediaInfoList.ToString(),
                    schemaGenerator.Generate(typeof(API_Types.GetMediaInfoList))
                },
                {
                    ApiCommands.ValidCommands.Get2DImage.ToString(),
                    schemaGenerator.Generate(typeof(API_Types.Get2DImage))
                },
                {
                    ApiCommands.ValidCommands.OpenMedia.ToString(),
                    schemaGenerator.Generate(typeof(API_Types.OpenMedia))
                }
            };

            this.DumpSchema();
        }

        public bool IsValidCommand(object jsonCommand, out string message) {
            lock (this._lock) {
                message = string.Empty;

                // jsonCommand is cast to JObject further down, so it must be one. Here CmdClass is
                // read through dynamic and converted to a string.
                string jsonCommandClass = ((dynamic)jsonCommand).CmdClass;

                JSchema checkSchema;
                if (!this._apiSchema.TryGetValue(jsonCommandClass, out checkSchema)) {
                    message = "Unknown command: " + jsonCommandClass + string.Format(", Cmd: {0}", jsonCommand);
                    return false;
                }

                IList<string> errors;
                // Validation against the schema comes second, so an unknown CmdClass is reported
                // as unknown rather than as a list of schema errors.
                if (!((JObject)(dynamic)jsonCommand).IsValid(checkSchema, out errors)) {
                    message = "Invalid command syntax for " + jsonCommandClass + ": "
                              + string.Join(",", errors.ToArray())
                              + string.Format(", Cmd: {0}", jsonCommand);
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Writes each pair of command name and schema to the trace listeners. Init calls it once
        /// after building the map.
        /// </summary>
        public void DumpSchema() {
            lock (this._lock) {
                foreach (var keyValuePair in this._apiSchema) {
                    Trace.WriteLine(keyValuePair.ToString());
                }
            }
        }
        #endregion
    }
}
