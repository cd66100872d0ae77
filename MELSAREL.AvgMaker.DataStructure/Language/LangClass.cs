using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml;

namespace MELSAREL.AvgMaker.DataStructure
{
    /// <summary>
    /// The language table: the text for each key, read from the ResourceDictionary
    /// Language/&lt;name&gt;.xaml that is embedded in this assembly. Where the program runs WPF, the
    /// table in use is also merged into the application's resources, so that
    /// {DynamicResource KEY} in XAML shows the same texts.
    /// </summary>
    public static class LangClass
    {
        /// <summary>
        /// The table used until SwitchLang names another one.
        /// </summary>
        private const string DefaultLanguage = "zh-CN";

        private const string XamlNamespace = "http://schemas.microsoft.com/winfx/2006/xaml";

        private static volatile Dictionary<string, string> table;

        /// <summary>
        /// The dictionary merged into the application's resources (a WPF ResourceDictionary, kept
        /// as object so that this class loads without WPF).
        /// </summary>
        private static object appDictionary;

        /// <summary>
        /// The text for a key. The default table is loaded on first use. An unknown key gives the
        /// key itself, so a caller that shows or splits the text still gets a string.
        /// </summary>
        public static string GetResourceByKey(string key)
        {
            if (key == null)
            {
                return string.Empty;
            }
            if (table == null)
            {
                SwitchLang(DefaultLanguage);
            }
            string value;
            return table.TryGetValue(key, out value) ? value : key;
        }

        /// <summary>
        /// Uses the table named lang (Language/lang.xaml, e.g. "zh-CN"). A name with no table keeps
        /// the table in use. Under WPF the table replaces the one merged before.
        /// </summary>
        public static void SwitchLang(string lang)
        {
            Dictionary<string, string> loaded = ReadTable(lang);
            if (loaded == null)
            {
                if (table != null)
                {
                    return;
                }
                loaded = ReadTable(DefaultLanguage);
            }
            table = loaded;
            if (IsWpfLoaded())
            {
                MergeIntoApplication(loaded);
            }
        }

        private static Dictionary<string, string> ReadTable(string lang)
        {
            Stream stream = typeof(LangClass).Assembly.GetManifestResourceStream(typeof(LangClass).Namespace + ".Language." + lang + ".xaml");
            if (stream == null)
            {
                return null;
            }
            Dictionary<string, string> result = new Dictionary<string, string>();
            using (stream)
            {
                XmlDocument doc = new XmlDocument();
                doc.Load(stream);
                foreach (XmlNode node in doc.DocumentElement.ChildNodes)
                {
                    XmlElement entry = node as XmlElement;
                    if (entry != null)
                    {
                        result[entry.GetAttribute("Key", XamlNamespace)] = entry.InnerText;
                    }
                }
            }
            return result;
        }

        private static bool IsWpfLoaded()
        {
            foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
            {
                if (assembly.GetName().Name == "PresentationFramework")
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Kept apart so that WPF's types are only loaded where WPF runs. SwitchLang is also called
        /// from a worker thread at start, so the change is made on the application's thread.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        private static void MergeIntoApplication(Dictionary<string, string> loaded)
        {
            System.Windows.Application app = System.Windows.Application.Current;
            if (app == null)
            {
                return;
            }
            Action merge = delegate
            {
                System.Windows.ResourceDictionary dictionary = new System.Windows.ResourceDictionary();
                foreach (KeyValuePair<string, string> entry in loaded)
                {
                    dictionary[entry.Key] = entry.Value;
                }
                Collection<System.Windows.ResourceDictionary> merged = app.Resources.MergedDictionaries;
                int index = merged.IndexOf(appDictionary as System.Windows.ResourceDictionary);
                if (index >= 0)
                {
                    merged[index] = dictionary;
                }
                else
                {
                    merged.Add(dictionary);
                }
                appDictionary = dictionary;
            };
            if (app.Dispatcher.CheckAccess())
            {
                merge();
            }
            else
            {
                app.Dispatcher.BeginInvoke(merge);
            }
        }
    }
}
