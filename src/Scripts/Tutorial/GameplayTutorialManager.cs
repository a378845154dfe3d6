/*
 * Runs the in-game tutorial as a list of TutoInfos steps on a dedicated level, setting the
 * player's real money aside and restoring it when this component is destroyed or the main menu
 * starts loading. Each step shows its text with a typing effect, can replace the level's patterns,
 * and invokes its UnityEvent. The entry after the current one drives each advance: its
 * movementType decides whether a tap, an up or down swipe, a number of swipes or money above a
 * value moves on. NextTutoWaiting holds that move until the current text is done. Texts are
 * localized by step index and refreshed when the language changes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.Analytics.Experimental;
using UnityEngine.Events;
using UnityEngine.UI;

public class GameplayTutorialManager : MonoBehaviour
{
    public LevelData tutoCurve;
    public Text tutoText;
    public Text tutoGhostText;
    public Button tutoButton;
    public TapHand tapHand;
    /// <summary>
    /// Money the player had before the tutorial, put back by ResetMoney.
    /// </summary>
    private float _initialMoneyValue;
    private MainMenu _mainMenu;
    
    /// <summary>
    /// True while the current text is being typed; a Tap then completes the text instead of
    /// advancing.
    /// </summary>
    private bool _writingText;
    private bool _waitingReading;
    /// <summary>
    /// Set while a NextTutoWaiting coroutine waits, so triggers that arrive meanwhile start no
    /// second advance.
    /// </summary>
    private bool _waitingNextTuto;
    /// <summary>
    /// Handle to the running ChangeText coroutine, so PassText can stop it.
    /// </summary>
    private Coroutine _changeText;

    private BidManager _bidMannager;
    
    //keys
    [Header("Keys")]
    [ReadOnly] public string textKey = "GameplayTutorialText";
    [ReadOnly] public string movementKey = "GameplayTutorialMovement";
    [ReadOnly] public string patternsKey = "GameplayTutorialPatterns";
    [ReadOnly] public string actionKey = "GameplayTutorialAction";
    
    /// <summary>
    /// Index of the shown step: -1 before the first NextTuto, and raised by one on each advance.
    /// </summary>
    [Header("Levels Data")]
    public int currentTuto = -1;
    
    [Header("UI")]
    public float textFactor = 1;

    [Header("Tween")]
    public float textSpeed = 2;
    
    //tutorial onStart list
    [Header("Tuto")]
    public List<TutoInfos> tutoInfosList = new List<TutoInfos>();
    
    [Header("Tradosaure Name")]
    public List<string> tradosaureNames = new List<string>();

    /// <summary>
    /// Swipes counted toward the next step's swipeCount target; reset to 0 by any swipe that
    /// arrives while the next step is of another type.
    /// </summary>
    public int _swipeCount;
    
    [Serializable]
    public class TutoInfos
    {
        [Header("Infos")]
        [ReadOnly] public bool active;
        [ReadOnly] public string tutoKey;
        
        public bool changeText = true;
        [ShowIf("changeText")] [TextArea]
        public string text = string.Empty;
        [Header("Settings")]
        public NextTutorial movementType;
        [ShowIf("MoneyType")] public float moneyValue;
        [ShowIf("SwipeCountType")] public int swipeCount;
        [Header("Patterns")]
        public bool changePatterns;
        [ShowIf("changePatterns")] public List<Pattern> patterns = new List<Pattern>();
        [Header("Actions")]
        public UnityEvent action;


        /// <summary>
        /// Referenced by name from the ShowIf attributes, so moneyValue and swipeCount appear in
        /// the inspector only for their movement type.
        /// </summary>
        private bool MoneyType()
        {
            return movementType == NextTutorial.Money;
        }

        private bool SwipeCountType()
        {
            return movementType == NextTutorial.SwipeCount;
        }
    }
    
    private void Awake()
    {
        // The tutorial level becomes the active level, and the real money is stored and then
        // zeroed for the whole tutorial.
        GameManager.Instance.ActiveLevel = tutoCurve;
        _initialMoneyValue = GameManager.Instance.Money.Value;
        GameManager.Instance.Money.Value = 0;
        _mainMenu = FindObjectOfType<MainMenu>();
        _bidMannager = FindObjectOfType<BidManager>();
        _mainMenu.OnMainMenuStartLoading += ResetMoney;
        _bidMannager.OnBiding += Swipe;
        GameManager.Instance.Money.Subscribe(MoneyChange).AddTo(this);
        
        LocalizationManager.Singleton.OnLangChange += UpdateTexts;

        UpdateTexts();

        tutoButton.interactable = false;

        if (tutoInfosList.Count > 0)
        {
            // Starting from -1, NextTuto moves to step 0 and shows it.
            currentTuto = -1;
            NextTuto();
        }
        
        FindObjectOfType<MenuTextualTutorials>().HideInfoButton();
        FindObjectOfType<MenuSettings>().HideSettingsButton();
    }

    private void UpdateTexts()
    {
        // Step i reads the key textKey followed by i, for example GameplayTutorialText2 for the
        // third step. An empty localized string leaves the inspector text unchanged, but the key
        // is still recorded.
        for (int i = 0; i < tutoInfosList.Count; i++)
        {
            if (LocalizationManager.Singleton.HasText(textKey + i))
            {
                var text = LocalizationManager.Singleton.GetText(textKey + i);
                
                tutoInfosList[i].tutoKey = textKey + i;
                
                if (text != string.Empty)
                {
                    tutoInfosList[i].changeText = true;
                    tutoInfosList[i].text = LocalizationManager.Singleton.GetText(textKey + i);
                }
            }
        }
    }

    public void Tap()
    {
        // While text is being typed, a tap only completes the text and shows the tap hand if the
        // next step also advances on a tap. Otherwise a tap advances only when the next step
        // expects one.
        if(_writingText)
        {
            PassText();
            
            if (!NoTutoLeft())
            {
                if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.Tap)
                {
                    tapHand.Tap();
                }
            }
        }
        else
        {
            if (!NoTutoLeft())
            {
                if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.Tap)
                {
                    StartCoroutine(NextTutoWaiting());
                }
            }
        }
    }
    
    private void Swipe(float movement)
    {
        // A movement above 0 counts as an up swipe, and 0 or below as a down swipe.
        if (NoTutoLeft()) return;
        
        if (movement > 0)
        {
            if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.SwipeUp)
            {
                StartCoroutine(NextTutoWaiting());
            }
        }
        else
        {
            if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.SwipeDown)
            {
                StartCoroutine(NextTutoWaiting());
            }
        }

        // Example with swipeCount 3 on the next step: the third swipe, in either direction, starts
        // the advance.
        if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.SwipeCount)
        {
            _swipeCount += 1;
            if (_swipeCount >= tutoInfosList[currentTuto + 1].swipeCount)
            {
                StartCoroutine(NextTutoWaiting());
            }
        }
        else
        {
            _swipeCount = 0;
        }
    }

    private void MoneyChange(float x)
    {
        if (NoTutoLeft()) return;
        
        if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.Money)
        {
            // The money must be strictly above moneyValue; reaching exactly that amount does not
            // advance.
            if (x > tutoInfosList[currentTuto + 1].moneyValue)
            {
                StartCoroutine(NextTutoWaiting());
            }
        }
    }
    
    private IEnumerator NextTutoWaiting()
    {
        if (_waitingNextTuto) yield break;
        _waitingNextTuto = true;
        // Waits until typing is over and the reading flag is cleared before advancing.
        yield return new WaitWhile(() => _writingText || _waitingReading);
        _waitingNextTuto = false;
            
        NextTuto();
    }
    
    [Button]
    [PropertyOrder(-1)]
    private void NextTuto()
    {
        tapHand.StopTap();
        
        // On the last step nothing changes, although the tap hand has already been stopped.
        if (NoTutoLeft()) return;
        
        currentTuto++;

        if (currentTuto > 0)
        {
            // Only the previous step is flagged inactive here; ChangeText flags the new step
            // active.
            tutoInfosList[currentTuto - 1].active = false;
        }

        _changeText = StartCoroutine(ChangeText());
        ChangePatterns();
        CallActions();

        tutoButton.interactable = true;
    }

    private bool NoTutoLeft()
    {
        // True when there are no steps or the current step is the last one, so there is no next
        // entry; every currentTuto + 1 lookup in this class sits behind this check.
        if (tutoInfosList.Count == 0 || currentTuto >= tutoInfosList.Count - 1)
        {
            return true;
        }

        return false;
    }
    
    private IEnumerator ChangeText()
    {
        tutoInfosList[currentTuto].active = true;
        _writingText = false;
        _waitingReading = false;
        // Stops any typing tween left over from the previous step.
        DOTween.Kill(tutoText);
        
        if (tutoInfosList[currentTuto].changeText)
        {
            _writingText = true;
            _waitingReading = true;

            // The full text is built in the ghost text, with each name from tradosaureNames
            // replaced by versionName when TradosaureVersion is off, and then typed into tutoText.
            tutoGhostText.text = tutoInfosList[currentTuto].text;
            
            if (!GameManager.Instance.TradosaureVersion)
            {
                foreach (var name in tradosaureNames)
                {
                    tutoGhostText.text = tutoGhostText.text.Replace(name , GameManager.Instance.versionName);
                }
            }
            
            if(LocalizationManager.Singleton.CurrentLang == SystemLanguage.Arabic.ToString()) 
            {
                var aT = tutoGhostText.GetComponent<ArabicText>();
                
                if (aT != null) 
                {
                    aT.Start();
                    aT.FixTextForUI(tutoGhostText.text);
                }
            }
            
            yield return new WaitForEndOfFrame();
            yield return new WaitForEndOfFrame();
            
            tutoText.text = string.Empty;

            if (LocalizationManager.Singleton.CurrentLang != SystemLanguage.Arabic.ToString())
            {
                // SetSpeedBased makes textSpeed a typing speed rather than a duration, so longer
                // texts take longer. On completion PassText finalizes the text, and the tap hand
                // is shown if the next step advances on a tap.
                tutoText.DOText(tutoGhostText.text, textSpeed).SetSpeedBased().OnComplete(() =>
                {
                    DOVirtual.DelayedCall(1f, () => _waitingReading = false); 
                    _writingText = false;
                    PassText();
                    
                    if(!NoTutoLeft())
                    {
                        if(tutoInfosList[currentTuto+1].movementType == NextTutorial.Tap)
                        {
                            tapHand.Tap();
                        }
                    }
                });
            }
            else
            {
                // Arabic text is shown at once without typing, then finalized the same way.
                tutoText.text = tutoInfosList[currentTuto].text;
                
                var aT = tutoText.GetComponent<ArabicText>();
                
                if (aT != null) 
                {
                    aT.Start();
                    aT.FixTextForUI(tutoText.text);
                }
                
                DOVirtual.DelayedCall(1f, () => _waitingReading = false); 
                _writingText = false;
                PassText();
                        
                if(!NoTutoLeft())
                {
                    if(tutoInfosList[currentTuto+1].movementType == NextTutorial.Tap)
                    {
                        tapHand.Tap();
                    }
                }
            }
        }
        
        yield return 0;
    }
    
    private void ChangePatterns()
    {
        //other patterns
        if (tutoInfosList[currentTuto].changePatterns)
        {
            // The step's list replaces the level's patterns outright, and null entries are then
            // removed: [A, null, B] becomes [A, B].
            tutoCurve.Patterns.Clear();

            foreach (var newPattern in tutoInfosList[currentTuto].patterns)
            {
                tutoCurve.Patterns.Add(newPattern);
            }

            // Iterating over a copy lets Remove change the list without breaking the enumeration.
            foreach (PatternBase pattern in tutoCurve.Patterns.ToList())
            {
                if(pattern == null)
                    tutoCurve.Patterns.Remove(pattern);
            }
        }
    }
    
    private void CallActions()
    {
        tutoInfosList[currentTuto].action.Invoke();
    }
    
    private void PassText()
    {
        // Ends typing at once: the coroutine and tween stop, both flags clear, and the finished,
        // name-substituted text is written directly.
        StopCoroutine(_changeText);
        DOTween.Kill(tutoText);
        _writingText = false;
        _waitingReading = false;
        tutoText.text = tutoInfosList[currentTuto].text;
        
        if (!GameManager.Instance.TradosaureVersion)
        {
            foreach (var name in tradosaureNames)
            {
                tutoText.text = tutoText.text.Replace(name , GameManager.Instance.versionName);
            }
        }
            
        if(LocalizationManager.Singleton.CurrentLang == SystemLanguage.Arabic.ToString()) 
        {
            var aT = tutoText.GetComponent<ArabicText>();
                
            if (aT != null) 
            {
                aT.Start();
                aT.FixTextForUI(tutoText.text);
            }
        }

        // The button stays interactable only when the next step advances on a tap.
        if (!NoTutoLeft())
        {
            if (tutoInfosList[currentTuto + 1].movementType == NextTutorial.Tap)
            {
                tutoButton.interactable = true;
                return;
            }
        }
        tutoButton.interactable = false;
    }

    private void OnDestroy()
    {
        _mainMenu.OnMainMenuStartLoading -= ResetMoney;
        // Money is put back when this component is destroyed, whether or not the main menu load
        // already did so.
        ResetMoney();

        var _menuTextualTutorials = FindObjectOfType<MenuTextualTutorials>();
        var _menuSettings = FindObjectOfType<MenuSettings>();
        
        // Unity's null check skips menus that were already destroyed during teardown.
        if(_menuTextualTutorials)
            _menuTextualTutorials.ShowInfoButton();

        if(_menuSettings)
            _menuSettings.ShowSettingsButton();

        if(LocalizationManager.Singleton)
            LocalizationManager.Singleton.OnLangChange -= UpdateTexts;
    }

    private void ResetMoney()
    {
        GameManager.Instance.Money.Value = _initialMoneyValue;
        // After restoring the money captured in Awake, SaveLifeLevel is called so the restored
        // amount goes through the game manager's save step.
        GameManager.Instance.SaveLifeLevel();
    }
    
    public void ZeroMoney()
    {
        GameManager.Instance.Money.Value = 0;
    }

    /// <summary>
    /// Can be wired into a step's action; SetEvents then rewires the Drawer for the new
    /// AlwaysDrawPattern value.
    /// </summary>
    public void DrawPatterns()
    {
        GameManager.Instance.ActiveLevel.AlwaysDrawPattern = true;
        FindObjectOfType<Drawer>().SetEvents();
    }

    public void DontDrawPatterns()
    {
        GameManager.Instance.ActiveLevel.AlwaysDrawPattern = false;
        FindObjectOfType<Drawer>().SetEvents();
    }

    public void ReturnToMainMenu()
    {
        // The main menu is reloaded before the tutorial-complete analytics event is sent.
        _mainMenu.ReloadMainMenu();
        AnalyticsEvent.TutorialComplete();
    }

    public void ShowTutoButton()
    {
        FindObjectOfType<MenuTextualTutorials>().ShowInfoButton();
    }

}
