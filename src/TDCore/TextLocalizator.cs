/*
 * A Localizator on a Text: it keeps the text's original and writes it with each #ID# replaced by
 * that phrase (Localization.Translate); the text has changed when it is no longer what was written.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace TDCore {
    [RequireComponent(typeof(Text))]
    public class TextLocalizator : Localizator {
        static readonly Regex phraseId = new Regex("#([^#]+)#");

        string _original;
        string _translated;

        Text Text => GetComponent<Text>();

        // A poll started in OnEnable may have translated already; then the original is kept.
        protected override void CacheOriginal() {
            if (IsChanged()) {
                _original = Text.text;
            }
        }

        protected override void Translate() =>
            Text.text = _translated = phraseId.Replace(_original, m => Localization.Translate(m.Groups[1].Value));

        protected override bool IsChanged() => Text.text != _translated;
    }
}
