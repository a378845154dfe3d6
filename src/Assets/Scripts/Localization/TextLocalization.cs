/*
 * Writes the localized text of its key, followed by its suffix
 */

using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLocalization : MonoBehaviour
{
    [Header("Key")]
    public string key = string.Empty;
    public string suffix = string.Empty;

    private Text _text;

    private void OnEnable()
    {
        LocalizationManager.Singleton.OnLangChange += UpdateText;
        UpdateText();
    }

    private void OnDisable()
    {
        LocalizationManager localization = LocalizationManager.Singleton;
        if (localization != null)
        {
            localization.OnLangChange -= UpdateText;
        }
    }

    private void UpdateText()
    {
        if (_text == null)
        {
            _text = GetComponent<Text>();
        }
        // An unknown or empty key gives an empty text, so only the suffix shows.
        _text.text = LocalizationManager.Singleton.GetText(key) + suffix;

        // SystemLanguage.Arabic.ToString() is "Arabic", so this branch runs only when the table
        // header names the language exactly that; an ArabicText, if present, gets Start called
        // directly and then the text just written.
        if (LocalizationManager.Singleton.CurrentLang == SystemLanguage.Arabic.ToString())
        {
            ArabicText arabicText = GetComponent<ArabicText>();
            if (arabicText != null)
            {
                arabicText.Start();
                arabicText.FixTextForUI(_text.text);
            }
        }
    }
}
