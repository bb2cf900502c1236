namespace Evvovik.Sidexis.SlidaCore.TokenCommon
{
    public partial class TokenMapperEntry
    {
        public TokenMapperEntry()
        {
        }

        /// <summary>
        /// One field of a token: how it is named, set from protocol text and read as protocol text.
        /// </summary>
        public TokenMapperEntry(GetPropertyNameFunction getPropertyName, SetPropertyValueFunction setPropertyValue, GetPropertyValueFunction getPropertyValue)
        {
            GetPropertyNameFunc = getPropertyName;
            SetAction = setPropertyValue;
            GetFunc = getPropertyValue;
        }

        /// <summary>
        /// The name of the field (same as <see cref="GetPropertyNameFunc"/>), for initializers.
        /// </summary>
        public GetPropertyNameFunction PropertyName
        {
            get => GetPropertyNameFunc;
            set => GetPropertyNameFunc = value;
        }

        /// <summary>
        /// Reads the field (same as <see cref="GetFunc"/>), for initializers.
        /// </summary>
        public GetPropertyValueFunction GetterFunc
        {
            get => GetFunc;
            set => GetFunc = value;
        }

        /// <summary>
        /// Sets the field (same as <see cref="SetAction"/>), for initializers.
        /// </summary>
        public SetPropertyValueFunction SetterFunc
        {
            get => SetAction;
            set => SetAction = value;
        }
    }
}
