using System;

namespace VelnoLin.Business.MediaManagement.Contracts.Configuration.AutoPostprocessing
{
    /// <summary>
    /// The automatic postprocessing setting of one media kind (XI, XP, XC, XS, V).
    /// </summary>
    public class AutoPostprocessingConfigurationItem
    {
        public AutoPostprocessingConfigurationItem()
        {
        }

        public AutoPostprocessingConfigurationItem(string key)
        {
            Key = key;
        }

        /// <summary>
        /// The media kind the setting is for.
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// The postprocessing setting as the classic "Autopost" section held it.
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Takes the value of <see cref="Key"/> from the complete text of the classic "Autopost" ini section
        /// ("key=value" lines). False when the key is missing or has no value.
        /// </summary>
        public bool InitializeFromIni(string section)
        {
            if (string.IsNullOrEmpty(section) || string.IsNullOrEmpty(Key))
            {
                return false;
            }

            foreach (var line in section.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var separatorIndex = line.IndexOf('=');
                if (separatorIndex <= 0)
                {
                    continue;
                }

                if (!string.Equals(line.Substring(0, separatorIndex).Trim(), Key, StringComparison.OrdinalIgnoreCase))
                {
                    continue;
                }

                var value = line.Substring(separatorIndex + 1).Trim();
                if (value.Length == 0)
                {
                    return false;
                }

                Value = value;
                return true;
            }

            return false;
        }
    }
}
