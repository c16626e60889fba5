// Stand-in for Unity's Localization package: the available locales and the selected one, string tables given by
// the host, LocalizedString with StringChanged, RefreshString and GetLocalizedString (a change of locale refreshes
// them), and an InitializationOperation that is already done.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Localization
{
    public class Locale : ScriptableObject { }

    public class LocalizedString
    {
        internal static readonly List<LocalizedString> watched = new List<LocalizedString>();
        ChangeHandler _handlers;

        public delegate void ChangeHandler(string value);
        public string TableReference { get; set; }
        public string TableEntryReference { get; set; }

        public LocalizedString(string tableReference, string entryReference) { TableReference = tableReference; TableEntryReference = entryReference; }

        public event ChangeHandler StringChanged
        {
            add { _handlers += value; if (!watched.Contains(this)) watched.Add(this); value(GetLocalizedString()); }
            remove { _handlers -= value; if (_handlers == null) watched.Remove(this); }
        }

        public bool RefreshString()
        {
            _handlers?.Invoke(GetLocalizedString());
            return true;
        }

        public string GetLocalizedString() => Settings.LocalizationSettings.Lookup(TableReference, TableEntryReference);
    }
}

namespace UnityEngine.Localization.Settings
{
    public class LocalesProvider
    {
        public List<Locale> Locales { get; } = new List<Locale>();
    }

    public static class LocalizationSettings
    {
        static Locale _selected;
        internal static readonly Dictionary<(string, string), string[]> strings = new Dictionary<(string, string), string[]>();

        public static LocalesProvider AvailableLocales { get; } = new LocalesProvider();
        /// <summary>
        /// Each read gives a new operation that is already done at full progress. Unity instead
        /// returns an AsyncOperationHandle that completes once loading ends.
        /// </summary>
        public static AsyncOperation InitializationOperation => new AsyncOperation { progress = 1f, isDone = true };

        public static Locale SelectedLocale
        {
            // With no locale set, the first available locale counts as selected. Unity picks one
            // through its startup locale selectors.
            get => _selected ?? AvailableLocales.Locales.FirstOrDefault();
            set
            {
                _selected = value;
                foreach (var s in LocalizedString.watched.ToList()) s.RefreshString();
            }
        }

        internal static string Lookup(string table, string key)
        {
            int locale = AvailableLocales.Locales.IndexOf(SelectedLocale);
            return strings.TryGetValue((table, key), out var values) && locale >= 0 && locale < values.Length
                ? values[locale]
                : $"No translation found for '{key}' in {table}";
        }

        internal static void Reset()
        {
            _selected = null;
            strings.Clear();
            AvailableLocales.Locales.Clear();
            LocalizedString.watched.Clear();
        }
    }
}
