/*
 * Menu entry for one level that shows its name, threshold money, difficulty marks and pattern
 * logos, and starts it through MainMenu on click. A lock overlay covers the button until
 * GameManager reports the level's life level unlocked. The state is saved in PlayerPrefs and
 * rechecked whenever the life level changes or the main menu finishes loading. Each state change
 * slides the overlay out or back in.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class LevelSelector : MonoBehaviour
{
    [Header("Level Data")]
    public LevelData Level;

    [Header("Texts")]
    public Text actionName;
    public Text money;
    public GameObject moneyTitle;
    public Text moneyLock;
    public Text level;
    public Transform difficulty;

    [Header("Pattern Logos")]
    public Transform patternLogosParent;

    private MainMenu _menu;
    private RectTransform _unlock;
    private RectTransform _lock;
    private Button _btn;
    private Vector2 _lockPos;
    private bool _isLock = true;
    private float _animationDuration = 1;

    void Start()
    {
        _menu = FindObjectOfType<MainMenu>();

        // The layout must have the clickable panel as child 0 and the lock overlay as child 1.
        _unlock = transform.GetChild(0).GetComponent<RectTransform>();
        _lock = transform.GetChild(1).GetComponent<RectTransform>();
        // _lockPos.y holds the overlay's starting x (covering the button) and _lockPos.x that
        // value minus this selector's width; e.g. start 0 and width 300 give -300 as the unlocked
        // position.
        _lockPos.y = _lock.anchoredPosition.x;
        _lockPos.x = _lockPos.y - GetComponent<RectTransform>().sizeDelta.x;

        _btn = _unlock.GetComponent<Button>();
        _btn.onClick.AddListener(LoadLevel);

        GameManager.Instance.OnLifeLevelChange += (obj) => CheckMoney();
        _menu.OnMainMenuLoaded += () => CheckMoney();

        _lock.gameObject.SetActive(true);

        // GetInt returns 0 for a missing key, so a level never saved starts locked.
        _isLock = PlayerPrefs.GetInt(Level.name + " islock") == 0;
        if (!_isLock)
        {
            _lock.gameObject.SetActive(false);
            // A zero duration moves the overlay to its unlocked position instantly.
            _lock.DOAnchorPosX(_lockPos.x, 0);
        }

        UpdateLevel();
        CheckMoney();
    }

    void LoadLevel()
    {
        if (_menu.isLoading)
            return;

        _menu.LoadLevel(Level, false);
    }

    /// <summary>
    /// Sets the button's interactable state from the unlock test and animates only on a change of
    /// state; if the state is unchanged, nothing else happens.
    /// </summary>
    void CheckMoney(bool animation = true)
    {
        bool unlock = GameManager.Instance.IsLifeLevelUnlocked(Level.LifeLevel);
        _btn.interactable = unlock;

        if (_isLock && unlock)
        {
            _isLock = false;
            SaveLockState();
            DOTween.Kill(_lock);
            // The overlay is deactivated only after sliding away; in the relock branch below it is
            // activated before sliding back so it stays visible during the move.
            _lock.DOAnchorPosX(_lockPos.x, _animationDuration).SetUpdate(true).OnComplete(() =>
            {
                _lock.gameObject.SetActive(false);
            });
        }
        else if (!_isLock && !unlock)
        {
            _isLock = true;
            SaveLockState();
            _lock.gameObject.SetActive(true);
            DOTween.Kill(_lock);
            _lock.DOAnchorPosX(_lockPos.y, _animationDuration).SetUpdate(true);
        }
    }

    void SaveLockState()
    {
        bool l = _isLock;
        // Saved as 0 for locked and 1 for unlocked, matching the read in Start.
        PlayerPrefs.SetInt(Level.name + " islock", l ? 0 : 1);
        PlayerPrefs.Save();
    }

    #region Public Methods
    /// <summary>
    /// Inspector button that refreshes every LevelSelector in the scene.
    /// </summary>
    [ButtonGroup]
    void UpdateAllLevelSelector()
    {
        var selectors = FindObjectsOfType<LevelSelector>();
        foreach (var item in selectors)
        {
            item.UpdateLevel();
        }
    }

    public void UpdateLevel()
    {
        // Outside play mode GameManager.Instance is not used, so the scene's GameManager is found
        // directly, letting this run from the editor.
        var game = Application.isPlaying ? GameManager.Instance : FindObjectOfType<GameManager>();
        float l = game.LifeLevels[Level.LifeLevel].thresholdMoney;
        money.text = l.ToString(game.GameMoneyFormat, game.GameCultureInfo);
        moneyLock.text = l.ToString(game.GameMoneyFormat, game.GameCultureInfo);

        // A threshold of negative infinity hides the money title, blanks the money text and shows
        // the string of positive infinity on the lock.
        moneyTitle.SetActive(l != float.NegativeInfinity);
        if (l == float.NegativeInfinity)
        {
            money.text = string.Empty;
            moneyLock.text = float.PositiveInfinity.ToString();
        }

        actionName.text = Level.name;

        // Gets its index
        var index = 0;
        // The index is 1-based and counts only siblings with a LevelSelector, up to and including
        // this one; e.g. the third selector gets 3.
        foreach (Transform child in transform.parent)
        {
            if (child.GetComponent<LevelSelector>() != null)
            {
                index++;
                if (child.gameObject == gameObject)
                    break;
            }
        }

        level.GetComponent<TextLocalization>().suffix = index.ToString();

        // Turning the object off and on again re-runs the OnDisable and OnEnable of its
        // components.
        gameObject.SetActive(false);
        gameObject.SetActive(true);
        name = "Level " + index + " : " + Level.name + " - $" + game.LifeLevels[Level.LifeLevel].thresholdMoney + " - LifeLevel: " + Level.LifeLevel;
        foreach (Transform child in difficulty)
        {
            child.gameObject.SetActive(false);
        }

        // Shows the first Level.difficulty marks, so difficulty needs at least that many children.
        for (int i = 0; i < Level.difficulty; i++)
        {
            difficulty.GetChild(i).gameObject.SetActive(true);
        }

        // Logo i matches group game.patterns[i] and is shown if any pattern in that group is used
        // by this level.
        for (int i = 0; i < patternLogosParent.childCount; i++)
        {
            var enable = false;

            foreach (var pattern in game.patterns[i].patterns)
            {
                if (Level.Patterns.Contains(pattern))
                {
                    enable = true;
                    break;
                }
            }

            patternLogosParent.GetChild(i).gameObject.SetActive(enable);
        }
    }
    #endregion Public Methods
}
