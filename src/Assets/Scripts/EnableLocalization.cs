/*
 * Shows or hides its GameObject by the current LocalizationManager language, and checks again on
 * every language change. For Hindi, includeHindi alone decides. Any other language is matched
 * against the include list, or against the exclude list when allLanguages is set.
 */
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;

public class EnableLocalization : MonoBehaviour
{
    [Header("Languages")]
	public bool allLanguages;

	[Header("Hindi")]
	public bool includeHindi;

    [HideIf("allLanguages")]
    public List<SystemLanguage> langages = new List<SystemLanguage>();

    [ShowIf("allLanguages")]
    public List<SystemLanguage> excludeLangages = new List<SystemLanguage>();

    public void Awake()
    {
        LocalizationManager.Singleton.OnLangChange += Setup;
        Setup();
    }

    public void Setup()
    {
        // Starts active so that a later language change can show an object an earlier one hid.
        gameObject.SetActive(true);

		if (includeHindi && LocalizationManager.Singleton.CurrentLang == "Hindi")
		{
			return;
		}

		if (!includeHindi && LocalizationManager.Singleton.CurrentLang == "Hindi")
		{
			gameObject.SetActive(false);
			return;
		}

		SystemLanguage userLanguage = Application.systemLanguage;
		if (LocalizationManager.Singleton.CurrentLang != Application.systemLanguage.ToString())
		{
			try
			{
				userLanguage = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), LocalizationManager.Singleton.CurrentLang);
			}
			catch (System.ArgumentException)
			{
				// A name that does not parse as a SystemLanguage is judged as English.
				userLanguage = SystemLanguage.English;
			}
		}

        // Reads as (list mode and not listed) or (all mode and excluded); for example, a list of
        // {French} with German current hides the object.
        if (!allLanguages && !langages.Contains(userLanguage) || allLanguages && excludeLangages.Contains(userLanguage))
        {
            gameObject.SetActive(false);
            return;
        }
    }

    [ButtonGroup("", -1)]
    private void UpdateDisplay()
    {
        foreach (EnableLocalization local in FindObjectsOfType<EnableLocalization>())
        {
            local.Setup();
        }
    }
}
