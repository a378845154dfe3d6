/*
 * Reads the table of texts (one row a key, one column a language)
 * Gives the texts of the current language
 */

using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public class LocalizationManager : MonoBehaviour
{
    private static LocalizationManager _singleton;
    public static LocalizationManager Singleton
    {
        get
        {
            if (_singleton == null)
            {
                // Found lazily and cached; a destroyed instance compares equal to null in Unity,
                // so the next access searches again and may return null.
                _singleton = FindObjectOfType<LocalizationManager>();
            }
            return _singleton;
        }
    }

    [Header("Languages")]
    public string DefaultLang = "English";

    [NonSerialized] public bool isSyncing = true;

    public event Action OnLangChange;

    private List<string> _languagesName = new List<string>();
    private Dictionary<string, string[]> _texts = new Dictionary<string, string[]>();
    private string _currentLang;
    private int _langIndex;

    public List<string> LanguagesName => _languagesName;
    public string CurrentLang => _currentLang;

    private void Awake()
    {
        // The header's first cell labels the key column; removing it makes a language's list index
        // plus one its column in each row.
        string[] lines = File.ReadAllLines(Path.Combine(Application.streamingAssetsPath, "Localization.tsv"));
        _languagesName.AddRange(lines[0].TrimEnd('\r').Split('\t'));
        _languagesName.RemoveAt(0);

        for (int i = 1; i < lines.Length; i++)
        {
            // A literal backslash-n in a cell becomes a newline; rows with an empty key are
            // skipped, and a repeated key keeps its last row.
            string[] cells = lines[i].TrimEnd('\r').Replace("\\n", "\n").Split('\t');
            if (cells[0] != string.Empty)
            {
                _texts[cells[0]] = cells;
            }
        }

        SetLanguage(DefaultLang);
        isSyncing = false;
    }

    private void SetLanguage(string lang)
    {
        _currentLang = _languagesName.Contains(lang) ? lang : DefaultLang;
        // E.g. header Key, English, French: French has index 1, so column 2 is read; if
        // DefaultLang is absent too, IndexOf gives -1 and the key column itself is returned.
        _langIndex = _languagesName.IndexOf(_currentLang) + 1;
    }

    public void ChangeLanguage(string lang)
    {
        SetLanguage(lang);
        OnLangChange?.Invoke();
    }

    public bool HasText(string key)
    {
        return GetText(key) != string.Empty;
    }

    public string GetText(string key)
    {
        string[] cells;
        // Null keys, unknown keys and rows too short for the column give an empty string.
        if (key != null && _texts.TryGetValue(key, out cells) && _langIndex < cells.Length)
        {
            return cells[_langIndex];
        }
        return string.Empty;
    }
}
