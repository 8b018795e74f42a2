using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Reflection;
using TelviTia.Shepherd.Logging;

namespace TelviTia.Shepherd.Config
{
    /**
     *  The SettingsManager class fills the static Settings class. It reads the given file and parses the settings.
     *  Instead of parsing every key manually, reflection is used to match settings.txt keys and the C# Settings Properties,
     *  keys are compared in lower case, either as the property name or with underscores between its words.
     *  This class was developed with simplicity in mind, so no fancy data structures are used, it should be robust, but not fast.
     * 
     **/
    public abstract class SettingsManager
    {
        /// <summary>
        /// A file is remembered only if it parsed. Files are re-read in the order added, so later
        /// files override earlier ones for the same key.
        /// </summary>
        public static bool AddSettingsFile(string path)
        {
            if (ParseTxt(path))
            {
                files.Add(path);

                return true;
            }
            return false;
        }

        /// <summary>
        /// A file that has since disappeared logs an error and is skipped, but stays in the list.
        /// </summary>
        public static void ReRead()
        {
            foreach (string f in files)
            {
                ParseTxt(f);
            }
        }

        /// <summary>
        /// Merged lowercase keys from all files. Keys are never removed, so a key deleted from a
        /// file keeps its last value.
        /// </summary>
        public static Dictionary<string, string> _map = new Dictionary<string, string>();
        private static List<string> files = new List<string>();

        private static bool ParseTxt(string path)
        {
            if (!File.Exists(path))
            {
                Log.Error("settings file " + path + " not found!");

                return false;
            }

            Dictionary<string, string> map_new = new Dictionary<string, string>();

            using (StreamReader sr = File.OpenText(path))
            {
                string s = "";

                string key;
                string value;

                while ((s = sr.ReadLine()) != null)
                {
                    s = s.Trim();
                    //skip empty/whitespace
                    if (string.IsNullOrWhiteSpace(s))
                        continue;
                    //skip comments
                    if (s.StartsWith("#"))
                        continue;

                    // Splits on every '='. The extra pieces are rejoined, so "url = a = b" gives
                    // key "url" and value "a=b", losing the spaces around the inner '='.
                    string[] tokens = s.Split(new char[] { '=' });
                    if (tokens.Length < 2) //skip invalid lines
                    {
                        Log.Warning("Settings: a non-comment line in settings.txt does not contain separator, skipping this: " + s);
                        continue;
                    }
                    key = tokens[0].Trim();
                    value = tokens[1].Trim();

                    //format debug message when there is more than one =
                    if (tokens.Length > 2)
                    {
                        Log.Info("caution: line with more than one delimiter: " + s);
                        for (int i = 2; i < tokens.Length; i++)
                            value = value + '=' + tokens[i].Trim();
                        Log.Info("using contatenated value: " + value);
                    }
                    if (key.Length == 0)
                    {
                        Log.Warning("Settings: empty key found, skipping this: " + s);
                        continue;
                    }
                    key = key.ToLower();

                    // A key repeated within one file, ignoring case, keeps its last value.
                    map_new[key] = value;
                }
            }


            // Values from this file overwrite the same keys from earlier files.
            foreach (string new_key in map_new.Keys)
            {
                if (_map.ContainsKey(new_key))
                {
                    if (_map[new_key] != map_new[new_key])
                    {
                        _map[new_key] = map_new[new_key];
                    }
                }
                else
                {
                    _map[new_key] = map_new[new_key];
                }
            }

            // Reapplies every known key, not only this file's, and repeats the missing-key
            // warnings on each parse.
            InitSettings();

            return true;
        }


        private static void InitSettings()
        {
            //some statistics while parsing: How many values had no mapping?
            Dictionary<string, string> unmapped_on_exit = new Dictionary<string, string>(_map);

            var settings_type_t = typeof(Settings);

            // Language is included as well, so assigning it here raises LanguageChanged when the
            // value differs.
            PropertyInfo[] props = settings_type_t.GetProperties(BindingFlags.Static | BindingFlags.Public);
            foreach (PropertyInfo prop in props)
            {
                string prop_name = prop.Name;
                string lower_prop_name = prop_name.ToLower();
                // "ScreenAppWidth" becomes "screen_app_width". The plain lowercase
                // "screenappwidth" is tried first.
                string underscored_prop_name = String.Concat(prop_name.Select((x, i) => i > 0 && Char.IsUpper(x) ? "_" + x.ToString() : x.ToString())).ToLower();

                string key = null;

                /* possible values are:
                 * lower_prop_name == key
                 * underscored_prop_name == key
                 */
                if (_map.ContainsKey(lower_prop_name))
                    key = lower_prop_name;
                else if (_map.ContainsKey(underscored_prop_name))
                    key = underscored_prop_name;

                if (key == null)
                    Log.Warning("Settings: Could not find property in settings.txt: " + prop_name + ", looked for: \"" + lower_prop_name + "\" and \"" + underscored_prop_name + "\", is this intended?");
                else
                {
                    try
                    {
                        //this key was obviously mapped now
                        unmapped_on_exit.Remove(key);


                        var sc_type = typeof(SettingsConverter<>);
                        var constructed = sc_type.MakeGenericType(prop.PropertyType);
                        object converter_instance = Activator.CreateInstance(constructed, _map[key]);

                        // Dynamic dispatch picks the overload from the runtime
                        // SettingsConverter<T>. A property type without an overload throws, gets
                        // logged below, and the property keeps its previous value.
                        SettingsConverterExtensions.Convert((dynamic)converter_instance);

                        // The target argument is ignored for static properties.
                        prop.SetValue(prop, ((dynamic)converter_instance).output);

                    }
                    catch (Exception x)
                    {
                        Log.Exception(x);
                    }
                }
            }

            foreach (KeyValuePair<string, string> pair in unmapped_on_exit)
            {
                Log.Warning("Settings: setting ignored: found a parameter in settings.txt without Settings Property: \"" + pair.Key + "=" + pair.Value + "\", is this intended?");
            }
        }
    }
}
