/*
 * Maps each supported eraser type, MediaEraser and PatientEraser, to fixed identifiers, localized
 * resource keys and a configuration store factory. Public lookups resolve a type through these
 * dictionaries using exact Type keys and throw ArgumentException for any other type.
 * GetEraserDescription combines the eraser id, localized title and a single data category into the
 * description reported for an eraser instance.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using Evvovik.Api.RawDataEraser.V2;
using Evvovik.MediaEraser.ServerModule.Properties;

namespace Evvovik.MediaEraser.ServerModule
{
    internal static class EraserDefinitions
    {
        private static readonly Guid MEDIA_ERASER_ID = Guid.Parse("{31C049C2-4C07-4829-BB53-378D6501230C}");
        private static readonly Guid MEDIA_ERASER_CATEGORY_ID = Guid.Parse("{DF0BDAA0-7AE0-4014-95CE-021818C75540}");
        private static readonly Guid PATIENT_ERASER_ID = Guid.Parse("{79904BA3-73FD-4D0D-8A85-92416248DEF6}");
        private static readonly Guid PATIENT_ERASER_CATEGORY_ID = Guid.Parse("{5F4C4816-4A10-4A6E-ADAD-4F8BD937A82A}");
        /// <summary>
        /// Every data category description built here reports this 180-day retention period; there
        /// is no per-type value.
        /// </summary>
        private const int DEFAULT_RETENTION_PERIOD_IN_DAYS = 180;

        /// <summary>
        /// Keys are exact runtime types, so a class derived from MediaEraser or PatientEraser is
        /// not found and is rejected as unsupported.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Guid> ERASER_IDS_MAP = new Dictionary<Type, Guid>()
        {
            {typeof(MediaEraser), MEDIA_ERASER_ID},
            {typeof(PatientEraser), PATIENT_ERASER_ID}
        };

        private static readonly IReadOnlyDictionary<Type, Guid> ERASER_CATEGORY_IDS_MAP = new Dictionary<Type, Guid>()
        {
            {typeof(MediaEraser), MEDIA_ERASER_CATEGORY_ID},
            {typeof(PatientEraser), PATIENT_ERASER_CATEGORY_ID}
        };

        private static readonly IReadOnlyDictionary<Type, string> ERASER_DESCRIPTION_RESOURCE_KEY_MAP = new Dictionary<Type, string>()
        {
            {typeof(MediaEraser), "MediaEraser_DataTypeName"},
            {typeof(PatientEraser), "PatientEraser_DataTypeName"}
        };

        private static readonly IReadOnlyDictionary<Type, string> ERASER_DESCRIPTION_CATEGORY_RESOURCE_KEY_MAP = new Dictionary<Type, string>()
        {
            {typeof(MediaEraser), "MediaEraser_DataTypeCategory"},
            {typeof(PatientEraser), "PatientEraser_DataTypeCategory"}
        };

        /// <summary>
        /// Each call to a factory builds a new store for the given base path; nothing is cached
        /// here.
        /// </summary>
        private static readonly IReadOnlyDictionary<Type, Func<string, EraserConfigurationStore>> ERASER_CONFIGURATION_FACTORY_MAP = new Dictionary<Type, Func<string, EraserConfigurationStore>>()
        {
            {typeof(MediaEraser), basePath => new MediaEraserConfigurationStore(basePath)},
            {typeof(PatientEraser), basePath => new PatientEraserConfigurationStore(basePath)}
        };

        public static Guid GetEraserId(Type type)
        {
            return GetId(type, ERASER_IDS_MAP);
        }

        public static Guid GetEraserCategoryId(Type type)
        {
            return GetId(type, ERASER_CATEGORY_IDS_MAP);
        }

        public static EraserDescription GetEraserDescription(Eraser eraser)
        {
            if (eraser == null)
                throw new ArgumentNullException("eraser");

            // GetType returns the runtime type, so the instance's concrete class decides which map
            // entries apply.
            var type = eraser.GetType();
            // The description always carries exactly one data category, built from the same type
            // as the title and id.
            return new EraserDescription
            {
                Guid = GetEraserId(type),
                Title = GetLocalizedResource(ERASER_DESCRIPTION_RESOURCE_KEY_MAP, type),
                DataCategories = new List<DataCategoryDescription>
                {
                    GetDataCategoryDescriptions(type),
                }
            };
        }

        public static EraserConfigurationStore GetConfiguration(Type type, string basePath)
        {
            // Null is rejected before the lookup, because the dictionary would otherwise throw on
            // a null key with a less specific message.
            if (type == null)
                throw new ArgumentNullException("type");

            Func<string, EraserConfigurationStore> configFactory;
            if (ERASER_CONFIGURATION_FACTORY_MAP.TryGetValue(type, out configFactory))
                return configFactory(basePath);

            throw new ArgumentException(
                string.Format("The given type {0} is not a valid and supported eraser type", type.FullName), "type");
        }

        /// <summary>
        /// Shared by both id lookups: for typeof(PatientEraser) with ERASER_IDS_MAP it returns
        /// PATIENT_ERASER_ID, and for any unmapped type it throws.
        /// </summary>
        private static Guid GetId(Type type, IReadOnlyDictionary<Type, Guid> map)
        {
            if (type == null)
                throw new ArgumentNullException("type");

            Guid id;
            if (map.TryGetValue(type, out id))
                return id;

            throw new ArgumentException(
                string.Format("The given type {0} is not a valid and supported eraser type", type.FullName), "type");
        }

        private static DataCategoryDescription GetDataCategoryDescriptions(Type type)
        {
            return new DataCategoryDescription
            {
                Guid = GetEraserCategoryId(type),
                Title = GetLocalizedResource(ERASER_DESCRIPTION_CATEGORY_RESOURCE_KEY_MAP, type),
                DefaultRetentionPeriodInDays = DEFAULT_RETENTION_PERIOD_IN_DAYS
            };
        }

        /// <summary>
        /// Supplies both the eraser title and the category title; because it reads
        /// CurrentUICulture, the text depends on the calling thread's UI culture at the time of the
        /// call.
        /// </summary>
        private static string GetLocalizedResource(IReadOnlyDictionary<Type, string> resourceKeyMap, Type type)
        {
            string key;
            if (resourceKeyMap.TryGetValue(type, out key))
                return Resources.ResourceManager.GetString(key, CultureInfo.CurrentUICulture);

            // Thrown for a type missing from the given key map, matching the unsupported-type
            // errors of the id lookups.
            throw new ArgumentException(
                string.Format("There is no valid resource key to get the localized resource for the given type {0}.",
                    type.FullName), "type");
        }
    }
}
