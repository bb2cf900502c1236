using System;

// ReSharper disable once CheckNamespace
namespace Evvovik.GrayScaleEditor
{
    /// <summary>
    /// An internal wrapper around an optional <see cref="System.Action{Object}"/> passed by the host application.
    /// We use this wrapper to reference the <see cref="System.Action{Object}"/> within the capability,
    /// although the capability cannot 'see' the host assembly. Instances of this wrapper will be 
    /// handed (as <see cref="System.Object"/>) through the sidexis assembly.
    /// </summary>
    internal sealed class CallbackWrapper
    {
        #region Constructors

        /// <summary>
        /// The parameterless form leaves Callback null so the wrapper can be handed out before the
        /// real action exists; callers must tolerate a null Callback until it is assigned.
        /// </summary>
        public CallbackWrapper() : this(null)
        {
        }

        public CallbackWrapper(Action<object> action)
        {
            Callback = action;
        }

        #endregion

        #region Public Properties

        public Action<object> Callback { get; set; }

        #endregion
    }
}
