// Stand-in for the I2 Localization asset: translations are looked up in the game's term table, the file
// Terms.tsv that ships with the game (one "term<TAB>translation" a line, \n for a line break).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        private static Dictionary<string, string> terms;

        private static Dictionary<string, string> Terms => terms ??= File.ReadAllLines(Path.Combine(AppContext.BaseDirectory, "Terms.tsv"))
            .Select(l => l.Split('\t')).Where(p => p.Length == 2).ToDictionary(p => p[0], p => p[1].Replace("\\n", "\n"));

        /// <summary>The term's translation, or null when the table has no such term.</summary>
        public static string GetTranslation(string term) => term != null && Terms.TryGetValue(term, out var text) ? text : null;

        public static bool TryGetTranslation(string term, out string translation) => (translation = GetTranslation(term)) != null;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TermsPopupAttribute : Attribute
    {
        public TermsPopupAttribute(string filter = "") { }
    }

    /// <summary>Fills parameters of a localized text; the game only holds a reference to one.</summary>
    public class LocalizationParamsManager : MonoBehaviour
    {
    }
}
