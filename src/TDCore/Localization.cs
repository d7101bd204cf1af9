/*
 * Loads a tab-separated phrase table from Resources into a dictionary for the saved or system
 * language, and lets UI components translate through it. The Language setter saves the choice,
 * reloads phrases through the instance and raises OnLanguageChange. Localizator subclasses
 * re-translate on that event and can also poll every frame for edited text. Lookups return the
 * phrase ID itself when no translation exists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace TDCore {
    [CreateAssetMenu(menuName = "TDCore/Localization")]
    public class Localization : SingletonScriptableObject<Localization> {
        [Header("Put this file to 'Resources' dir.")]
        public string phrasesFilePath = "Phrases";

        /// <summary>
        /// Picks the comparer when the dictionary is first built; the default makes IDs
        /// case-insensitive, so "OK" and "ok" are one key.
        /// </summary>
        public bool caseSensitiveIds = false;

        public Dictionary<string, string> phrases;

        /// <summary>
        /// Holds the header cells that parse as a SystemLanguage; stays null until phrases have
        /// loaded.
        /// </summary>
        public SystemLanguage[] AvailableLanguages { get; private set; }


        class UnityEventLanguage : UnityEvent<SystemLanguage> { }
        public static readonly UnityEvent<SystemLanguage> OnLanguageChange = new UnityEventLanguage();

        const string languagePropertyID = nameof(TDCore) + "_Language";

        const int rowLanguagesNames = 0;
        const int colPhraseId = 0;
        /// <summary>
        /// Column 1 is used for languages that have no column and for rows too short to reach the
        /// chosen column.
        /// </summary>
        const int colDefaultLanguage = 1;

        /// <summary>
        /// Getter - saved language (try get from PlayerPrefs).
        /// If has no saved language - get current system language.
        /// If this language can not be translated - output phraseIds.
        /// Setter - updates saved language and language dependent objects.
        /// Raise `OnLanguageChange` event, after assigning a value.
        /// </summary>
        public static SystemLanguage Language {
            get {
                var result = ParseSystemLanguage(PlayerPrefs.GetString(languagePropertyID));
                // A missing or unparsable saved name gives Unknown, so the getter falls back to
                // the device's system language.
                return result == SystemLanguage.Unknown ? Application.systemLanguage : result;
            }

            set {
                PlayerPrefs.SetString(languagePropertyID, value.ToString());

                if (Instance) {
                    Instance.LoadPhrases();
                }

                // Listeners receive the requested value even when LoadPhrases fell back to the
                // default column and saved that column's name instead.
                OnLanguageChange.Invoke(value);
            }
        }

        /// <summary>
        /// Translation for current selected language by `phraseID`.
        /// If `phraseID` has no such key - use original phraseID.
        /// </summary>
        public static string Translate(string phraseID) =>
            Instance.phrases.TryGetValue(phraseID, out var translation) ?
                translation :
                phraseID;

        /// <summary>
        /// Get translation for current language by ID.
        /// Return false if has no translation.
        /// </summary>
        public static bool TryTranslate(string phraseID, out string translation) =>
            Instance.phrases.TryGetValue(phraseID, out translation);

        /// <summary>
        /// Try find translation for current language.
        /// </summary>
        public static bool CanTranslate(string phraseID) =>
            Instance.phrases.ContainsKey(phraseID);

        /// <summary>
        /// Safe version of Enum.Parse().
        /// </summary>
        public static SystemLanguage ParseSystemLanguage(string languageName) {
            try {
                return (SystemLanguage)Enum.Parse(typeof(SystemLanguage), languageName, true);
            } catch {
                return SystemLanguage.Unknown;
            }
        }

        /// <summary>
        /// Reassigning runs the setter, which loads phrases and notifies listeners; OnValidate does
        /// the same in the editor when inspector values change.
        /// </summary>
        protected virtual void Awake() => Language = Language;

        void OnValidate() => Language = Language;

        /// <summary>
        /// Load phrases from resource.
        /// 
        /// Tabular format exapmle (tabs):
        /// Id.................English.............Russian
        /// Phrase1............English1............Russian1
        /// Phrase2............English2............Russian2
        /// </summary>
        protected void LoadPhrases() {
            var phrasesAsset = Resources.Load<TextAsset>(phrasesFilePath);

            if (!phrasesAsset) {
                return;
            }

            // Parse tabular document
            var table = phrasesAsset.text
                .Split(new[] { '\n', '\r' }, StringSplitOptions.RemoveEmptyEntries)
                .Select(line => line.Split('\t'));

            // Splitting on both '\n' and '\r' with empty entries removed handles CRLF endings and
            // blank lines. The query is lazy, so the text is split again each time it is
            // enumerated. If there is no non-empty line, nothing is loaded.
            var header = table.FirstOrDefault();
            if (header == null) {
                return;
            }

            AvailableLanguages = header
                .Select(ParseSystemLanguage)
                .Where(lang => lang != SystemLanguage.Unknown)
                .ToArray();

            // IndexOf gives -1 when the language has no column, and Max raises that to the default
            // column. For example, French with the header Id/English/Russian reads column 1 and
            // saves "English", so later getter calls return English.
            var currentLanguageId = Mathf.Max(colDefaultLanguage, Array.IndexOf(header, Language.ToString()));

            // Try to set current language directly wrom header (for case, if saved column name mispelled)
            PlayerPrefs.SetString(languagePropertyID, header[currentLanguageId]);

            if (phrases == null) {
                phrases = new Dictionary<string, string>(
                    caseSensitiveIds ? StringComparer.Ordinal : StringComparer.OrdinalIgnoreCase);
            } else {
                phrases.Clear();
            }

            // Skip first header line
            foreach (var row in table.Skip(1)) {
                try {
                    // Uses the chosen column, then the default column, then null, in which case
                    // the row is skipped. For example, the row "Hello\tHi" with Russian at column
                    // 2 yields "Hi".
                    var phrase =
                        currentLanguageId < row.Length ?
                        row[currentLanguageId] :
                        (colDefaultLanguage < row.Length ? row[colDefaultLanguage] : null);

                    if (phrase != null) {
                        // Escaped \n sequences become real line breaks. Add throws on a duplicate
                        // ID; the catch logs it and keeps the first entry.
                        phrases.Add(row[colPhraseId], phrase.Replace("\\n", "\n"));
                    }
                } catch {
                    Debug.LogWarningFormat("Localizator: duplicate phrase {0}", row[colPhraseId]);
                }
            }

            Resources.UnloadAsset(phrasesAsset);
        }
    }

    /// <summary>
    /// Base for components with translatable text: subclasses store the untranslated text in
    /// CacheOriginal, apply the lookup in Translate and report edits in IsChanged.
    /// </summary>
    public abstract class Localizator : MonoBehaviour {
        [SerializeField]
        bool _dynamic = false;

        public bool Dynamic {
            get => _dynamic;
            // Stops any running poll before deciding whether to start a new one, so at most one
            // CheckChange runs at a time.
            set {
                _dynamic = value;

                if (checkChangeRoutine != null) {
                    StopCoroutine(checkChangeRoutine);
                }

                checkChangeRoutine =
                    _dynamic ?
                    StartCoroutine(CheckChange()) :
                    null;
            }
        }

        Coroutine checkChangeRoutine;

        protected abstract void CacheOriginal();

        protected abstract void Translate();

        protected abstract bool IsChanged();

        /// <summary>
        /// Unity stops coroutines when a component is disabled, so reassigning Dynamic restarts
        /// polling each time it is enabled.
        /// </summary>
        protected virtual void OnEnable() => Dynamic = Dynamic;

        protected virtual void Start() {
            Localization.OnLanguageChange.AddListener(OnLanguageChanged);

            CacheOriginal();

            Translate();
        }

        protected virtual void OnDestroy() => Localization.OnLanguageChange.RemoveListener(OnLanguageChanged);

        void OnLanguageChanged(SystemLanguage language) => Translate();

        IEnumerator<YieldInstruction> CheckChange() {
            while (true) {
                // Polls once per frame; an edited text is cached as the new original before it is
                // translated.
                if (IsChanged()) {
                    CacheOriginal();
                    Translate();
                }

                yield return null;
            }
        }
    }
}
