/*
 * Supplies a fixed, static list of debug interception registrations, built once by the static
 * constructor.
 */
using System.Collections.Generic;

namespace Sidexis3G {
    internal class DebugRegistrationConfiguration {
        public static readonly IEnumerable<DebugInterceptionRegistration> Registrations;

        private DebugRegistrationConfiguration() {
        }

        static DebugRegistrationConfiguration() {
            // Both types are resolved by metadata token from this class's own module, and both are
            // flagged for destruction on patient registration.
            Registrations = new[] {
                new DebugInterceptionRegistration(typeof(DebugRegistrationConfiguration).Module.ResolveType(0x01000127), true),
                new DebugInterceptionRegistration(typeof(DebugRegistrationConfiguration).Module.ResolveType(0x01000128), true),
            };
        }
    }
}
