using System;
using Evvovik.Sidexis.SlidaCore.Tokens;

namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    /// <summary>
    ///     Contains all information for an entry in the Mapper table
    /// </summary>
    public partial class TokenMapperEntry
    {
        /// <summary>
        ///     Delegate for getting a property which name can be defined at runtime
        /// </summary>
        /// <param name="tokenInstance">Token instance</param>
        /// <returns>The property name (e.g. "PatID")</returns>
        public delegate string GetPropertyNameFunction(SlidaTokenBase tokenInstance);

        /// <summary>
        ///     Delegate for setting a property value
        /// </summary>
        /// <param name="tokenInstance">Token instance</param>
        /// <param name="propertyName">Name of the property to be set</param>
        public delegate void SetPropertyValueFunction(SlidaTokenBase tokenInstance, string propertyName);

        /// <summary>
        ///     Delegate for retrieving a property value from the token instance
        /// </summary>
        public delegate string GetPropertyValueFunction(SlidaTokenBase tokenInstance);

        /// <summary>
        ///     Access the name of the property inside of the token class that is associated with the Mapper table,
        ///     normally the ColName. Use this function to make the name at runtime.
        /// </summary>
        public GetPropertyNameFunction GetPropertyNameFunc { get; private set; }

        /// <summary>
        ///     Access the property setter action, that sets the property inside of the token class to the content of the token
        ///     string
        /// </summary>
        public SetPropertyValueFunction SetAction { get; private set; }

        /// <summary>
        ///     This function can be used to return the content of a property, that is given in the token string from the instance
        ///     of the token
        /// </summary>
        public GetPropertyValueFunction GetFunc { get; private set; }
    }
}
