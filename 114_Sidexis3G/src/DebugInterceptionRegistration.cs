/*
 * Holds one debug interception entry: a type, and a flag saying whether instances of it must be
 * destroyed when a patient is registered. Both values are fixed by the constructor.
 */
using System;

namespace Sidexis3G {
    internal class DebugInterceptionRegistration {
        private readonly Type _instanceType;
        /// <summary>
        /// Set only in the constructor and exposed read-only.
        /// </summary>
        private readonly bool _mustBeDestroyedWhenPatientIsRegistered;

        public DebugInterceptionRegistration(
            Type instanceType,
            bool mustBeDestroyedWhenPatientIsRegistered
        ) {
            this._instanceType = instanceType;
            this._mustBeDestroyedWhenPatientIsRegistered = mustBeDestroyedWhenPatientIsRegistered;
        }

        public Type InstanceType {
            get { return this._instanceType; }
        }

        public bool MustBeDestroyedWhenPatientIsRegistered {
            get { return this._mustBeDestroyedWhenPatientIsRegistered; }
        }
    }
}
