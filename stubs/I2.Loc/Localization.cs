// Stands in for I2 Localization: terms from Assets/Resources/I2Languages.json, Localize writes them into its text.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Loads the terms file once, on first use, keeping only the first text of each term, and drops
    /// it on a player-loop reset. Localize looks up its term and writes the text into a TMP_Text on
    /// its object, either when it is enabled or when Term is set.
    /// </summary>
    public static class LocalizationManager
    {
        // File format: {"languages":["English",...],"terms":{"Category/Term":["English text",...]}}
        public const string TermsFile = "Assets/Resources/I2Languages.json";
        private static Dictionary<string, string> _terms;

        static LocalizationManager()
        {
            UnityEngine.Host.PlayerLoop.Resetting += () => _terms = null;
        }

        private static Dictionary<string, string> Terms
        {
            get
            {
                if (_terms == null)
                {
                    _terms = Load();
                }
                return _terms;
            }
        }

        // Translations of the first (current) language; a missing file means no terms.
        private static Dictionary<string, string> Load()
        {
            var terms = new Dictionary<string, string>();
            string path = Path.Combine(Directory.GetCurrentDirectory(), TermsFile);
            if (!File.Exists(path))
            {
                return terms;
            }
            var root = JsonNode.Parse(File.ReadAllText(path));
            var all = root?["terms"] as JsonObject;
            if (all == null)
            {
                return terms;
            }
            foreach (var pair in all)
            {
                var texts = pair.Value as JsonArray;
                terms[pair.Key] = texts != null && texts.Count > 0 ? (string)texts[0] : null;
            }
            return terms;
        }

        public static string GetTranslation(string Term)
        {
            string translation;
            return Term != null && Terms.TryGetValue(Term, out translation) ? translation : null;
        }

        public static string GetTermTranslation(string Term)
        {
            return GetTranslation(Term);
        }

        private static string CategoryOf(string term)
        {
            int index = term.LastIndexOfAny(new[] { '/', '\\' });
            return index < 0 ? "Default" : term.Substring(0, index);
        }

        public static List<string> GetTermsList(string Category = null)
        {
            return Terms.Keys.Where(t => Category == null || CategoryOf(t) == Category).ToList();
        }

        public static List<string> GetCategories()
        {
            return Terms.Keys.Select(CategoryOf).Distinct().ToList();
        }
    }

    public class Localize : MonoBehaviour
    {
        public string mTerm = string.Empty;

        public string Term
        {
            get { return mTerm; }
            set
            {
                if (!string.IsNullOrEmpty(value))
                {
                    mTerm = value;
                }
                OnLocalize(true);
            }
        }

        private void OnEnable()
        {
            OnLocalize();
        }

        // Writes the translation of the term into the text on this object; a term with no translation leaves the text.
        private void OnLocalize(bool force = false)
        {
            if (!force && (!enabled || !gameObject.activeInHierarchy))
            {
                return;
            }
            string translation = LocalizationManager.GetTranslation(mTerm);
            var text = GetComponent<TMPro.TMP_Text>();
            if (translation != null && text != null)
            {
                text.text = translation;
            }
        }
    }
}
