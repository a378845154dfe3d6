// Replacement for the Arabic support asset: writes Arabic into a UI Text in the order a left-to-right renderer draws it.
using System;
using UnityEngine;
using UnityEngine.UI;

public class ArabicText : MonoBehaviour
{
    Text _text;

    public void Start()
    {
        _text = GetComponent<Text>();
    }

    public void FixTextForUI(string text)
    {
        string[] lines = text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            char[] chars = lines[i].ToCharArray();
            Array.Reverse(chars);
            lines[i] = new string(chars);
        }
        _text.text = string.Join("\n", lines);
    }
}
