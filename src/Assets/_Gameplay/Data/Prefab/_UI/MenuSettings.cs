/*
 * Runs the settings overlay: a faded background and a sliding panel over the game, with a language
 * dropdown, a debug sub-panel, a life-level setter and a two-step reset. Start wires the buttons
 * and the back input, hides everything, and starts a coroutine that waits for LocalizationManager
 * to finish syncing before it applies a language and fills the dropdown. Showing the overlay
 * pauses the DataPlayer if one exists and slides the settings button away. Hiding it plays the
 * reverse and resumes play only when the tween completes. Every tween uses SetUpdate(..., true),
 * so it ignores time scale and still animates while the game is paused.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using System.Linq;
using System;
using UniRx;
using TooltipAttribute = UnityEngine.TooltipAttribute;
using UnityEngine.Analytics;

public class MenuSettings : MonoBehaviour
{
    [Header("UI")]
    public Image background;
    public RectTransform panel;

    [Header("Infos button")]
    public RectTransform settingsButton;
    /// <summary>
    /// Not a point: x is the anchored Y of the settings button when shown and y its anchored Y when
    /// hidden, as used by ShowSettingsButton and HideSettingsButton.
    /// </summary>
    public Vector2 settingsButtonPositions;

    [Header("Save Button")]
    public GameObject reset;
    public GameObject confirm;

    /// <summary>
    /// Pairs a LocalizationManager language key with the label shown in the dropdown.
    /// UpdateLangages maps key to label and ChangeLangage maps label back to key; a language with
    /// no entry shows its raw key.
    /// </summary>
    [Serializable]
    public class LanguagesNames
    {
        public string languageKey;
        public string languageName;
    }

    [Header("Langages")]
    public Dropdown langagesDropdown;

    [Header("Langages Names")]
    public List<LanguagesNames> languagesNames = new List<LanguagesNames>();

    [Header("Debug")]
    public GameObject debugButton1;
    public GameObject debugButton2;
    public RectTransform debugPanel;
    public Text fpsText;

    [Header("Set Level")]
    public InputField levelInput;

    public Text systemLanguage;

    [Header("Positions")]
    public Vector2 hiddenPosition = new Vector2();
    public Vector2 showPosition = new Vector2(0, 0);
    [Header("Tween")]
    public float animationDuration = 0.5f;
    public Ease animationEase = Ease.OutQuad;

    RectTransform _rectTransform;
    /// <summary>
    /// Read once in Start, so ShowSettings can fade back to the inspector alpha after HideSettings
    /// has faded it to 0.
    /// </summary>
    float _backgroundInitialAlpha;
    InputManager _inputs;

    void Start()
    {
        _inputs = InputManager.Instance;
        _rectTransform = GetComponent<RectTransform>();
        _backgroundInitialAlpha = background.color.a;
        background.gameObject.SetActive(false);
        panel.gameObject.SetActive(false);

        background.GetComponent<Button>().onClick.AddListener(HideSettings);
        // Wrapped in a lambda because ShowSettings takes an optional parameter and so doesn't
        // match the listener's signature; this path always pauses.
        settingsButton.GetComponent<Button>().onClick.AddListener(() => ShowSettings());

        _inputs.OnBackObservable.Subscribe(x =>
        {
            // Back input does nothing while the overlay is closed; when open, HideSettings may
            // close only the debug panel.
            if (panel.gameObject.activeSelf)
            {
                HideSettings();
            }
        });

        CancelReset();

        langagesDropdown.onValueChanged.AddListener(ChangeLangage);

        StartCoroutine(UpdateLangages());

        ResetDebugButtons();

        HideDebug();

        systemLanguage.text = "System: " + Application.systemLanguage.ToString();
    }

    private void Update()
    {
        if (fpsText.gameObject.activeSelf)
        {
            // Example: a smoothDeltaTime of 0.0167 gives 59.88, which the "####" format rounds to
            // "60".
            fpsText.text = (1.0f / Time.smoothDeltaTime).ToString("####");
        }
    }

    void SetupLangage()
    {
        LocalizationManager localization = FindObjectOfType<LocalizationManager>();
        // Priority: a saved "Langage" pref, then the system language if LocalizationManager lists
        // it, then DefaultLang. With no pref and no LocalizationManager, nothing changes.
        if (PlayerPrefs.HasKey("Langage"))
        {
            Debug.Log("LANGUAGE: Loaded Pref");
            if (localization != null)
            {
                localization.ChangeLanguage(PlayerPrefs.GetString("Langage"));

            }
        }
        else if (localization != null)
        {
            if (localization.LanguagesName.Contains(Application.systemLanguage.ToString()))
            {
                localization.ChangeLanguage(Application.systemLanguage.ToString());
                Debug.Log("LANGUAGE: Loaded System Language " + Application.systemLanguage.ToString());
            }
            else
            {
                localization.ChangeLanguage(localization.DefaultLang);
                Debug.Log("LANGUAGE: Loaded Default Language " + localization.DefaultLang);
            }
        }
    }

    private void OnApplicationQuit()
    {
        LocalizationManager localization = FindObjectOfType<LocalizationManager>();
        if (localization != null)
        {
            PlayerPrefs.SetString("Langage", localization.CurrentLang);
        }
    }

    void ChangeLangage(int value)
    {
        // Turns the picked label back into a key. If no entry matches, the label itself is passed
        // as the key; if several match, the last one wins.
        string langageName = langagesDropdown.options[value].text;
        foreach (var langage in languagesNames)
        {
            if (langage.languageName == langageName)
            {
                langageName = langage.languageKey;
            }
        }
        LocalizationManager.Singleton.ChangeLanguage(langageName);

        // Saves CurrentLang rather than the requested name, so the pref holds whatever the manager
        // actually applied.
        PlayerPrefs.SetString("Langage", LocalizationManager.Singleton.CurrentLang);
    }

    public void ShowSettings(bool pauseGame = true)
    {
        if (pauseGame)
        {
            PauseGame();
        }

        ResetDebugButtons();
        CancelReset();

        HideSettingsButton();

        // Alpha is set to 0 before activation so the background never shows a frame at full
        // opacity before the fade-in.
        background.DOFade(0.0f, 0f).SetUpdate(UpdateType.Normal, true);
        background.gameObject.SetActive(true);
        background.DOFade(_backgroundInitialAlpha, animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(animationEase);

        // Moves this component's own RectTransform, not panel, back to the hidden spot so every
        // opening slides in from the same place.
        _rectTransform.anchoredPosition = hiddenPosition;
        panel.gameObject.SetActive(true);
        _rectTransform.DOAnchorPos(showPosition, animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(animationEase);
    }

    IEnumerator UpdateLangages()
    {
        // SetupLangage and the option list both depend on synced language data, so nothing runs
        // until isSyncing is false.
        yield return new WaitWhile(() => LocalizationManager.Singleton.isSyncing);
        SetupLangage();
        langagesDropdown.options.Clear();

        foreach (var langage in LocalizationManager.Singleton.LanguagesName)
        {
            string langageName = langage;
            foreach (var langageInList in languagesNames)
            {
                if (langageInList.languageKey == langage)
                {
                    langageName = langageInList.languageName;
                }
            }

            langagesDropdown.options.Add(new Dropdown.OptionData(langageName));
        }

        // Sorts by label, so the indices no longer follow LanguagesName order. The loop below
        // finds the current language again: with keys French and English labelled Français and
        // English, the sorted list is English, Français, and CurrentLang French selects index 1.
        langagesDropdown.options = langagesDropdown.options.OrderBy(x => x.text).ToList();

        for (int i = 0; i < langagesDropdown.options.Count; i++)
        {
            string langageName = langagesDropdown.options[i].text;
            foreach (var langageInList in languagesNames)
            {
                if (langageInList.languageName == langagesDropdown.options[i].text)
                {
                    langageName = langageInList.languageKey;
                }
            }
            if (langageName == LocalizationManager.Singleton.CurrentLang)
            {
                // Setting value may raise onValueChanged, which calls ChangeLangage and re-applies
                // the same language.
                langagesDropdown.value = i;
                break;
            }
        }
    }

    public void HideSettings()
    {
        // An open debug panel takes precedence: the first close request hides only the debug
        // panel, and a second one closes the overlay.
        if (debugPanel.gameObject.activeSelf)
        {
            HideDebug();
            return;
        }

        background.DOFade(0, animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(animationEase);
        _rectTransform.DOAnchorPosY(hiddenPosition.y, animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(animationEase)
            .OnComplete(() =>
            {
                background.gameObject.SetActive(false);
                panel.gameObject.SetActive(false);

                // The settings button comes back only while GameManager.charactersParent is
                // inactive.
                if (!GameManager.Instance.charactersParent.gameObject.activeSelf)
                {
                    ShowSettingsButton();
                }

                ResumeGame();
            });
    }

    public void ShowSettingsButton()
    {
        settingsButton.DOAnchorPosY(settingsButtonPositions.x, animationDuration * 0.5f).SetUpdate(UpdateType.Normal, true).SetEase(animationEase);
    }

    public void HideSettingsButton()
    {
        settingsButton.DOAnchorPosY(settingsButtonPositions.y, animationDuration * 0.5f).SetUpdate(UpdateType.Normal, true).SetEase(animationEase);
    }

    public void ShowDebug()
    {

        debugPanel.anchoredPosition = hiddenPosition;
        debugPanel.gameObject.SetActive(true);
        // Needs debugPanel to have at least one child; that child is toggled together with the
        // panel.
        debugPanel.GetChild(0).gameObject.SetActive(true);
        debugPanel.DOAnchorPos(showPosition, animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(animationEase);
    }

    public void HideDebug()
    {
        debugPanel.DOAnchorPosY(hiddenPosition.y, animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(animationEase).OnComplete(() =>
        {
            debugPanel.gameObject.SetActive(false);
            debugPanel.GetChild(0).gameObject.SetActive(false);
        });
    }

    public void ResetDebugButtons()
    {
        debugButton1.gameObject.SetActive(true);
        debugButton2.gameObject.SetActive(false);
    }

    void PauseGame()
    {
        DataPlayer player = FindObjectOfType<DataPlayer>();
        if (player != null)
        {
            player.Pause();
        }
    }

    void ResumeGame()
    {
        DataPlayer player = FindObjectOfType<DataPlayer>();
        if (player != null)
        {
            player.Play();
        }
    }

    public void SetLifeLevel()
    {
        int level = 0;
        // A failed parse leaves level at 0. The value is then clamped to the LifeLevels range, so
        // "7" with five levels becomes 4.
        int.TryParse(levelInput.text, out level);

        if (level < 0)
        {
            level = 0;
        }
        if (level > GameManager.Instance.LifeLevels.Count - 1)
        {
            level = GameManager.Instance.LifeLevels.Count - 1;
        }

        // Sets money to the chosen level's threshold, then refreshes the life-level UI at once.
        GameManager.Instance.Money.Value = GameManager.Instance.LifeLevels[level].thresholdMoney;
        GameManager.Instance.UpdateLifeLevelUIInstant();
    }

    public void ContactsUs()
    {
        Application.OpenURL("http://studio.example/");
    }

    public void CancelReset()
    {
        reset.gameObject.SetActive(true);
        confirm.gameObject.SetActive(false);
    }

    /// <summary>
    /// First step of the reset: swaps the reset button for the confirm button; CancelReset swaps
    /// them back.
    /// </summary>
    public void EnableReset()
    {
        reset.gameObject.SetActive(false);
        confirm.gameObject.SetActive(true);
    }

    public void Reset()
    {
        // The buttons revert at once. After 0.15 s the overlay closes and GameManager.NewLifeLevel
        // runs.
        CancelReset();
        DOVirtual.DelayedCall(0.15f, () =>
        {
            HideSettings();
            GameManager.Instance.NewLifeLevel();
        });
    }
}
