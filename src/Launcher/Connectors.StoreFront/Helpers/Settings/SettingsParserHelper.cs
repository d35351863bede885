using System;
using System.Collections.Generic;

namespace Connectors.StoreFront.Helpers.Settings
{
    /// <summary>
    /// Main data parser for StoreFront connector settings.
    /// </summary>
    public class SettingsParserHelper
    {
        /// <summary>
        /// Data files.
        /// </summary>
        private readonly IReadOnlyDictionary<string, string> _data;

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsParserHelper"/> class.
        /// </summary>
        /// <param name="data">Data key-value from settings.</param>
        public SettingsParserHelper(IReadOnlyDictionary<string, string> data)
        {
            this._data = data ?? throw new ArgumentNullException(nameof(data));
        }

        /// <summary>
        /// Gets specified value from the settings.
        /// </summary>
        /// <param name="key">Name of data to return.</param>
        /// <param name="defaultValue">Default value.</param>
        /// <returns>Value.</returns>
        public string GetValueFromSettings(string key, string defaultValue = null) => _data.TryGetValue(key, out var value) ? value : defaultValue;

        /// <summary>
        /// Gets specified value from the settings.
        /// </summary>
        /// <param name="key">Name of data to return.</param>
        /// <returns>Value.</returns>
        public bool GetBoolValueFromString(string key)
        {
            // A missing key leaves value null, and TryParse then fails.
            _data.TryGetValue(key, out var value);
            // The result is true only for a parseable "true" in any letter case. Missing, empty or
            // unparseable values give false.
            return bool.TryParse(value, out var parsed) && parsed;
        }

        /// <summary>
        /// Gets specified value from the settings.
        /// </summary>
        /// <param name="key">Name of data to return.</param>
        /// <returns>Value.</returns>
        public int? GetIntegerValueFromSettings(string key) => _data.TryGetValue(key, out var value) && int.TryParse(value, out var intVal) ? intVal : null;

        /// <summary>
        /// Value exists.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <returns>true or false.</returns>
        public bool Exist(string key) => _data.ContainsKey(key);
    }
}
