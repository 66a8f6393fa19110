using Android.Content;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Xamarin.Forms;

namespace MusicalBells.Droid.Services
{
    class DeviceStorage : MusicalBells.Services.IDeviceStorage
    {
        /// <summary>
        /// Reading a missing key throws KeyNotFoundException, while setting adds or overwrites.
        /// </summary>
        public string this[string key]
        {
            get => Get(key);
            set => Put(key, value);
        }

        readonly String SETTINGS_PREFS_FILE = "settings";

        ISharedPreferences settings;

        public DeviceStorage()
        {
            // The preferences file name is the storage identity, so renaming it leaves earlier
            // values unread. Private mode keeps the file to this app.
            settings = Forms.Context.GetSharedPreferences(SETTINGS_PREFS_FILE, FileCreationMode.Private);
        }

        /// <summary>
        /// Gets the value for the specified key
        /// </summary>
        /// <param name="key">key to get value for</param>
        public string Get(string key)
        {
            // A missing key throws instead of returning null, so callers check Contains first.
            if (!Contains(key))
                throw new KeyNotFoundException(string.Format("{0} not found", key));

            return settings.GetString(key, default(String));
        }

        /// <summary>
        /// Puts a value for a given key
        /// </summary>
        /// <param name="key">key for the value</param>
        /// <param name="value">The value being set</param>
        public void Put(string key, string value)
        {
            var editor = settings.Edit();
            editor.PutString(key, value);
            // Commit writes synchronously, so the value is stored when Put returns.
            editor.Commit();
        }

        /// <summary>
        /// Determines if a key is being used
        /// </summary>
        /// <param name="key">key to look for in storage</param>
        public bool Contains(string key)
        {
            return settings.Contains(key);
        }

        /// <summary>
        /// Removes a key and its value from storage
        /// </summary>
        /// <param name="key">key to remove</param>
        public void Remove(string key)
        {
            // Removing an absent key throws rather than doing nothing.
            if (!Contains(key))
                throw new KeyNotFoundException(string.Format("{0} not found", key));

            var editor = settings.Edit();
            editor.Remove(key);
            editor.Commit();
        }
    }
}
