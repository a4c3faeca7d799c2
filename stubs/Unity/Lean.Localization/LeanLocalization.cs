// Stand-in for Lean Localization: the current language is a setting; phrases come from the app's Localization.json.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityHost;

namespace Lean.Localization
{
    public class LeanLocalization : UnityEngine.MonoBehaviour
    {
        /// <summary>phrase name -> language -> text, read from Localization.json beside the program.</summary>
        static Dictionary<string, Dictionary<string, string>> phrases;

        public static string CurrentLanguage
        {
            get => Player.Language;
            set => Player.Language = value;
        }

        /// <summary>The phrase in the current language; the fallback (or the name) when it has none.</summary>
        public static string GetTranslationText(string name, string fallback = null)
        {
            if (phrases == null)
            {
                var file = Path.Combine(AppContext.BaseDirectory, "Localization.json");
                phrases = File.Exists(file)
                    ? JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, string>>>(File.ReadAllText(file))
                    : new Dictionary<string, Dictionary<string, string>>();
            }
            return phrases.TryGetValue(name, out var byLanguage) && byLanguage.TryGetValue(CurrentLanguage, out var text)
                ? text : fallback ?? name;
        }
    }
}
