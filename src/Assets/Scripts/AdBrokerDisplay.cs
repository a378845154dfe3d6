/*
 * Handles the logic of the side broker ad
 * Keeps tack of the ad requerements, expand button, visit button, etc
 * Never have duplicate brokers unless all brokers have been shown
 */

using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Analytics;

public class AdBrokerDisplay : MonoBehaviour
{
    /// <summary>
    /// allLanguages picks the filter mode used by Setup: when false only languages in langages show
    /// the ad, and when true every language shows it except those in excludeLangages; the inspector
    /// shows only the list for the active mode.
    /// </summary>
    [Header("Languages")]
    public bool allLanguages = false;

    [Header("Animation")]
    public float animationDuration;
    /// <summary>
    /// minimizeHeight and expandHeight are the target sizeDelta.y values of this RectTransform;
    /// only the height is tweened and the width is kept.
    /// </summary>
    public float minimizeHeight;
    public float expandHeight;
    public Ease animationEase = Ease.OutQuad;

    [Header("Elements")]
    public RectTransform expandMinimizeArrow;
    public GameObject moreInfoButton;
    public GameObject visitButton;

    // Language
    [HideIf("allLanguages", true)]
    public List<SystemLanguage> langages = new List<SystemLanguage>();
    [ShowIf("allLanguages", true)]
    public List<SystemLanguage> excludeLangages = new List<SystemLanguage>();

    protected RectTransform _rect;

    // Brokers
    protected AdBroker _currentBroker;
    [Header("Brokers")]
    public List<AdBroker> brokers = new List<AdBroker>();
    /// <summary>
    /// Toggled by ExpandAd and MinimizeAd and read by ExpandMinimizedAd to decide which way the
    /// button goes.
    /// </summary>
    protected bool _minimized = true;
    /// <summary>
    /// Pool of candidates not yet picked since the last refill; SelectRandomBroker removes one
    /// entry per pick and refills it from brokers once it is empty, so weighted copies stay in the
    /// pool until each is drawn.
    /// </summary>
    protected List<AdBroker> _seenBrokers = new List<AdBroker>();

    /// <summary>
    /// The order matters: EditorMinimize sets _rect and hides every expanded panel,
    /// GetBrokers(true) then deactivates every broker, and SelectRandomBroker (which tweens _rect)
    /// activates one of them.
    /// </summary>
    protected virtual void Start()
    {
        // Setup runs again on every language change, so the ad can hide or reappear without a
        // scene reload.
        LocalizationManager.Singleton.OnLangChange += Setup;

        Setup();
        _rect = GetComponent<RectTransform>();
        EditorMinimize();

        // A fresh broker is drawn each time the main menu starts loading.
        GameManager.Instance.menu.OnMainMenuStartLoading += SelectRandomBroker;

        // Setup Brokers
        GetBrokers(true);
        SelectRandomBroker();

        visitButton.SetActive(false);
        // _currentBroker stays null when no AdBroker child exists, so this guard is needed.
        if (_currentBroker)
        {
            _currentBroker.expandedCanvasGroup.alpha = 0;
            _currentBroker.expandedCanvasGroup.interactable = false;
        }

        // Enable all the broker for the ad requirement to be actives
        foreach (var b in brokers)
            b.expandedObject.SetActive(true);
    }

    /// <summary>
    /// The effective language is the system language unless LocalizationManager reports another
    /// one; e.g. CurrentLang "French" parses to SystemLanguage.French, while a name that is not a
    /// SystemLanguage member falls back to English.
    /// </summary>
    protected virtual void Setup()
    {
        // Display the ad only if the target language contains the current language
        gameObject.SetActive(true);
        var current = Application.systemLanguage;
        if (LocalizationManager.Singleton.CurrentLang != Application.systemLanguage.ToString())
        {
            try
            {
                current = (SystemLanguage)System.Enum.Parse(typeof(SystemLanguage), LocalizationManager.Singleton.CurrentLang);
            }
            catch (System.ArgumentException)
            {
                current = SystemLanguage.English;
            }
        }

        // Example: allLanguages false with langages [English] hides the ad for German;
        // allLanguages true with excludeLangages [German] hides it only for German.
        if ((!allLanguages && !langages.Contains(current))
            || (allLanguages && excludeLangages.Contains(current)))
        {
            gameObject.SetActive(false);
            return;
        }
    }

    /// <summary>
    /// Only direct children with an AdBroker are collected, and brokers is rebuilt from scratch on
    /// each call.
    /// </summary>
    protected virtual void GetBrokers(bool disableBrokers = true)
    {
        // Find the brokers and weight them by their showing chance
        brokers.Clear();
        foreach (Transform child in transform)
        {
            var brokerChild = child.GetComponent<AdBroker>();
            if (brokerChild == null)
                continue;

            // Each broker is added showingChance times; with A at 2 and B at 1 the list is [A, A,
            // B], so A is drawn twice as often, and a chance of 0 or less adds nothing.
            var percent = brokerChild.showingChance;
            for (int i = 0; i < percent; i++)
            {
                brokers.Add(brokerChild);
            }
        }

        // Making sure all the brokers are disable
        foreach (var b in brokers)
        {
            // The editor methods pass false so every broker stays visible for preview.
            if (disableBrokers)
                b.gameObject.SetActive(false);

            b.expandedCanvasGroup.alpha = 0;
            b.expandedCanvasGroup.interactable = false;
        }
    }

    /// <summary>
    /// Called from Start and whenever the main menu starts loading; hides the previous broker and
    /// shows the drawn one.
    /// </summary>
    protected virtual void SelectRandomBroker()
    {
        // Refill the options once all of them have been shown
        if (_seenBrokers.Count == 0)
            _seenBrokers = new List<AdBroker>(brokers);

        // The ad collapses instantly before the swap, so the new broker always starts minimized.
        MinimizeAd(true);

        // The refill above runs before this check, so with no brokers the pool stays empty and
        // nothing is shown.
        if (brokers.Count == 0)
            return;

        AdBroker broker = null;
        // Random.Range with integers excludes the upper bound, giving an index from 0 to Count -
        // 1.
        broker = _seenBrokers[Random.Range(0, _seenBrokers.Count)];

        // Disable the currently showing broker
        if (_currentBroker != null)
            _currentBroker.gameObject.SetActive(false);

        _currentBroker = broker;
        _currentBroker.gameObject.SetActive(true);
        // Remove takes out only the first matching entry, so a broker weighted 3 can still be
        // drawn twice more before the refill.
        _seenBrokers.Remove(broker);
    }

    #region Public Methods
    /// <summary>
    /// Entry point for the expand/minimize button: toggles between the two states.
    /// </summary>
    public virtual void ExpandMinimizedAd()
    {
        if (_minimized)
            ExpandAd();
        else
            MinimizeAd();
    }

    /// <summary>
    /// Logs a "BrokerRead" analytics event with the broker's title and website, then grows the
    /// panel and fades in the broker's expanded content.
    /// </summary>
    protected virtual void ExpandAd()
    {
        // Send Analytics
        if (_currentBroker != null)
        {
            var eventName = "BrokerRead";
            var data = new Dictionary<string, object>();
            data.Add("Title", _currentBroker.title.text);
            data.Add("Website", _currentBroker.adWebsite);
            Analytics.CustomEvent(eventName, data);
        }

        _minimized = false;
        // SetUpdate(true) runs the tween independently of Time.timeScale, so it still plays while
        // the game is paused.
        _rect.DOSizeDelta(new Vector2(_rect.sizeDelta.x, expandHeight), animationDuration).SetEase(animationEase).SetUpdate(true);
        expandMinimizeArrow.DORotate(new Vector3(0, 0, -180), animationDuration).SetEase(animationEase).SetUpdate(true);

        moreInfoButton.SetActive(false);
        visitButton.SetActive(true);

        if (_currentBroker != null)
        {
            _currentBroker.expandedCanvasGroup.interactable = true;
            // The fade takes half the resize time, so the content is fully visible before the
            // panel finishes growing.
            _currentBroker.expandedCanvasGroup.DOFade(1, animationDuration * 0.5f).SetEase(animationEase).SetUpdate(true);
        }
    }

    /// <summary>
    /// With instant true the duration is 0, so size, arrow rotation and fade are applied at once;
    /// SelectRandomBroker uses this to reset before swapping.
    /// </summary>
    protected virtual void MinimizeAd(bool instant = false)
    {
        var duration = instant ? 0 : animationDuration;
        _minimized = true;
        _rect.DOSizeDelta(new Vector2(_rect.sizeDelta.x, minimizeHeight), duration).SetEase(animationEase).SetUpdate(true);
        expandMinimizeArrow.DORotate(new Vector3(0, 0, 0), duration).SetEase(animationEase).SetUpdate(true);

        moreInfoButton.SetActive(true);
        visitButton.SetActive(false);

        if (_currentBroker != null)
        {
            _currentBroker.expandedCanvasGroup.interactable = false;
            _currentBroker.expandedCanvasGroup.DOFade(0, duration * 0.5f).SetEase(animationEase).SetUpdate(true);
        }
    }

    /// <summary>
    /// Does nothing without a current broker; otherwise opens its website and logs a "BrokerVisit"
    /// event with the same fields as ExpandAd.
    /// </summary>
    public virtual void ClickAd()
    {
        if (_currentBroker == null)
            return;

        Application.OpenURL(_currentBroker.adWebsite);

        // Send Analytics
        var eventName = "BrokerVisit";
        var data = new Dictionary<string, object>();
        data.Add("Title", _currentBroker.title.text);
        data.Add("Website", _currentBroker.adWebsite);
        Analytics.CustomEvent(eventName, data);
    }
    #endregion Public Methods

    #region Editor Methods
    /// <summary>
    /// Inspector button that previews the expanded layout in the editor by setting the size
    /// directly, without tweens, and showing every broker's expanded panel.
    /// </summary>
    [ButtonGroup]
    protected virtual void EditorExpand()
    {
        _minimized = false;
        _rect = GetComponent<RectTransform>();
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, expandHeight);

        // Passing false keeps every broker active so all of them can be previewed at once.
        GetBrokers(false);
        foreach (var b in brokers)
        {
            b.expandedObject.gameObject.SetActive(true);
            b.expandedCanvasGroup.interactable = true;
            b.expandedCanvasGroup.alpha = 1;
        }
    }

    /// <summary>
    /// Inspector button for the minimized layout, also called from Start to reset sizes and panels
    /// before a broker is picked.
    /// </summary>
    [ButtonGroup]
    protected virtual void EditorMinimize()
    {
        _minimized = true;
        _rect = GetComponent<RectTransform>();
        _rect.sizeDelta = new Vector2(_rect.sizeDelta.x, minimizeHeight);

        GetBrokers(false);
        foreach (var b in brokers)
        {
            b.expandedObject.SetActive(false);
            b.expandedCanvasGroup.interactable = false;
            b.expandedCanvasGroup.alpha = 0;
        }
    }
#endregion Editor Methods
}
