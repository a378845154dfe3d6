/*
 * Drives an overlay of tutorials: a list of small tutorial cards, each of which opens a horizontal
 * strip of big pages built from a prefab and filled with localized text. ShowTutos fades in the
 * background, filters the cards by the active level's patterns, restarts their graph animations
 * and slides this rect from hiddenPosition to showPosition. A card click calls ShowTuto, which
 * rebuilds the pages to the right, and GoToTuto then slides this rect left onto one page. Arrows
 * and swipes move between pages through GoToTuto and GoSmallTutos. HideTutos slides back to the
 * hidden Y, destroys the pages and resumes play. Every tween here uses SetUpdate(true), so it
 * ignores Time.timeScale.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MenuTextualTutorials : MonoBehaviour
{
    /// <summary>
    /// Anchored position of this rect while the overlay is closed; HideTutos tweens back to its Y
    /// only.
    /// </summary>
    [Header("Positions")] public Vector2 hiddenPosition;
    public Vector2 showPosition = new Vector2(0, 0);
    /// <summary>
    /// Gap added to a page's width to get the stride between pages; with an 800-wide page and 200
    /// spacing, pages sit 1000 apart.
    /// </summary>
    public float panelSpacing = 200f;
    
    /// <summary>
    /// graphTimeModif is added to each small graph's base animation time on every ShowTutos; with a
    /// base of 2 and a range of (-0.5, 0.5), each graph runs for 1.5 to 2.5 seconds.
    /// </summary>
    [Header("Graph")] 
    [MinMaxSlider(-1,1)] public Vector2 graphTimeModif;
    /// <summary>
    /// Range of random start delays, in seconds, given to each small graph.
    /// </summary>
    [MinMaxSlider(0,1)] public Vector2 graphDelay;

    /// <summary>
    /// Card whose pages are open; TextualTuto.GoRight reads its tutoCount to find the last page.
    /// </summary>
    public TextualTutoSmall currentTutoSmall;
    /// <summary>
    /// Page in view, or null while the card list is shown; Swipe uses it to choose between paging
    /// and opening page 1.
    /// </summary>
    public TextualTuto currentTextualTuto;

    /// <summary>
    /// Pages of the current card in order, so index i holds page i+1; DestroyPreviousTutos empties
    /// it.
    /// </summary>
    public List<TextualTuto> createdTextualTuto = new List<TextualTuto>();

    /// <summary>
    /// Each entry ties a card to the patterns that make it relevant to a level; see
    /// DisplayLevelPatterns.
    /// </summary>
    [Header("Textual Tuto")]
    public List<TextualTutoPatterns> textualTutoPatterns = new List<TextualTutoPatterns>();

    [Header("UI")]
    public Image background;
    public RectTransform smallTutosPanel;
    public RectTransform bigTutosPanel;

    [Header("Infos button")]
    public RectTransform infoButton;
    /// <summary>
    /// X is the info button's anchored Y when shown, and Y is its anchored Y when hidden.
    /// </summary>
    public Vector2 infoButtonPositions;

    [Header("Tween")] 
    public float animationDuration = 0.5f;
    public Ease animationEase = Ease.OutCubic;
    
    [Header("Big Tutos")] 
    public GameObject bigTutoPrefab;

    private RectTransform _rectTransform;
    private List<TextualTutoSmall> _smallTutos = new List<TextualTutoSmall>();
    private List<GraphRenderer> _smallTutoGraph = new List<GraphRenderer>();
    private float _backgroundInitialAlpha;
    private InputManager _inputs;
    /// <summary>
    /// Stride between pages: page width plus panelSpacing. Page n sits at n times this, and
    /// GoToTuto moves this rect to minus n times it.
    /// </summary>
    private float _tutoPanelWidth;
    /// <summary>
    /// Read from the first small graph before any randomization, so repeated ShowTutos calls never
    /// pile up offsets.
    /// </summary>
    private float _intialGraphAnimationTime;

    /// <summary>
    /// Serializable so the card-to-patterns list can be edited in the inspector.
    /// </summary>
    [System.Serializable]
    public class TextualTutoPatterns
    {
        public TextualTutoSmall textualTutoSmall;
        public List<PatternBase> patterns = new List<PatternBase>();
    }

    #region Initialisations

    /// <summary>
    /// Caches references, measures the page stride from the prefab, hides every panel, and wires
    /// the buttons and input. It needs at least one card under smallTutosPanel, because the graph
    /// at index 0 is read.
    /// </summary>
    private void Start()
    {
        _inputs = InputManager.Instance;
        // Find Objects
        _rectTransform = GetComponent<RectTransform>();
        // Kept so that each ShowTutos fades back to the designed alpha.
        _backgroundInitialAlpha = background.color.a;
        
        // bigTutosPanel
        _tutoPanelWidth = bigTutoPrefab.GetComponent<RectTransform>().rect.width + panelSpacing;
        
        // Disable objects at start
        background.gameObject.SetActive(false);
        smallTutosPanel.gameObject.SetActive(false);
        bigTutosPanel.gameObject.SetActive(false);
        
        //Listeners
        background.GetComponent<Button>().onClick.AddListener(HideTutos);
        // The info button always opens the overlay with the game paused.
        infoButton.GetComponent<Button>().onClick.AddListener(() => ShowTutos(true));

        // Small Tutos
        _smallTutos.AddRange(smallTutosPanel.GetComponentsInChildren<TextualTutoSmall>());
        foreach (var item in _smallTutos)
        {
            _smallTutoGraph.Add(item.GetComponentInChildren<GraphRenderer>());
        }

        _intialGraphAnimationTime = _smallTutoGraph[0].AnimationTime;
        
        // Swipe
        _inputs.OnSwapObservable
            .Where(x => Mathf.Abs(x.normalized.x) > Mathf.Abs(x.normalized.y))
            .Select(x => x.x)
            .Subscribe(Swipe)
            .AddTo(this);

        // Back input closes the overlay only while the card list is active.
        _inputs.OnBackObservable.Subscribe(x => {
            if(smallTutosPanel.gameObject.activeSelf) HideTutos();
            });
    }

    /// <summary>
    /// Outside a level, or during the tutorial, every card is shown. Otherwise a card is shown only
    /// if at least one of its patterns is in the active level's Patterns, so a card with an empty
    /// list is hidden.
    /// </summary>
    public void DisplayLevelPatterns()
    {
        if(GameManager.Instance.ActiveLevel == null || GameManager.Instance.menu.isInTutorial)
        {
            foreach (var item in textualTutoPatterns)
            {
                 item.textualTutoSmall.gameObject.SetActive(true);
            }
        }
        else
        {
            foreach (var item in textualTutoPatterns)
            {
                bool isAvailable = false;
                foreach (var patternType in item.patterns)
                {
                    if(GameManager.Instance.ActiveLevel.Patterns.Contains(patternType))
                    {
                        isAvailable = true;
                        break;
                    }
                }
                item.textualTutoSmall.gameObject.SetActive(isAvailable);
            }
        }
    }

    #endregion

    #region Navigation

    /// <summary>
    /// Receives the x of swipes whose normalized direction is more horizontal than vertical: (0.8,
    /// 0.3) passes, (0.3, 0.8) does not. On a page, a positive x pages right and any other value
    /// pages left. From the card list, only a positive swipe acts, reopening page 1 of the pages
    /// already built.
    /// </summary>
    private void Swipe(float movement)
    {
        // No pages exist before a card is opened or after HideTutos, so swipes do nothing then.
        if(createdTextualTuto.Count == 0) return;
        // Move between textual tuto
        if (currentTextualTuto != null) // If viewing a textual tuto
        {
            // Arrows stay non-interactable for 0.2 s around the move, so arrow clicks in that
            // window fail TextualTuto's interactable check.
            DisableTutoArrows();
            if(movement > 0) currentTextualTuto.GoRight();
            else currentTextualTuto.GoLeft();
            EnableTutoArrows(0.2f);
        }
        else if (movement > 0)
        {
            DisableTutoArrows();
            GoToTuto(1);
            EnableTutoArrows(0.2f);
        }
        
    }

    #endregion

    #region Moves

    /// <summary>
    /// Refreshes card visibility, restarts the small graphs with fresh random timing, optionally
    /// pauses, and hides the info button before fading and sliding in. Pages left from an earlier
    /// visit stay hidden because bigTutosPanel is deactivated.
    /// </summary>
    public void ShowTutos(bool pauseGame = true)
    {
        DisplayLevelPatterns();
        ResetSmallTutoGraph();
        LaunchSmallTutoGraph();
        if(pauseGame) PauseGame();
        HideInfoButton();

        // The zero-duration fade sets alpha to 0 before activation, so the fade-in always starts
        // from transparent.
        background.DOFade(0, 0).SetUpdate(true);
        background.gameObject.SetActive(true);
        background.DOFade(_backgroundInitialAlpha, animationDuration).SetEase(animationEase).SetUpdate(true);
        
        bigTutosPanel.gameObject.SetActive(false);

        // Snaps to the hidden position first so the slide always starts from the same place.
        _rectTransform.anchoredPosition = hiddenPosition;
        smallTutosPanel.gameObject.SetActive(true);
        _rectTransform.DOAnchorPos(showPosition, animationDuration).SetEase(animationEase).SetUpdate(true);
    }

    /// <summary>
    /// Opens the overlay with the game paused and goes straight to that card's first page.
    /// </summary>
    public void ShowTutoSpecific(TextualTutoSmall textualTutoSmall)
    {
        ShowTutos();
        ShowTuto(textualTutoSmall);
    }
    
    /// <summary>
    /// Tweens Y only, keeping X, and does all cleanup in OnComplete, so pages are destroyed and
    /// play resumes only after the slide finishes.
    /// </summary>
    public void HideTutos()
    {
        background.DOFade(0, animationDuration).SetEase(animationEase).SetUpdate(true);
        _rectTransform.DOAnchorPosY(hiddenPosition.y, animationDuration).SetEase(animationEase).SetUpdate(true).OnComplete(() =>
        {
            background.gameObject.SetActive(false);
            smallTutosPanel.gameObject.SetActive(false);
            DestroyPreviousTutos();
            ResetSmallTutoGraph();
            ShowInfoButton();
            ResumeGame();
        });
    }

    /// <summary>
    /// Uses half the overlay duration for the info button's move.
    /// </summary>
    public void ShowInfoButton()
    {
        infoButton.DOAnchorPosY(infoButtonPositions.x, animationDuration/2).SetEase(animationEase).SetUpdate(true);
    }
    public void HideInfoButton()
    {
        infoButton.DOAnchorPosY(infoButtonPositions.y, animationDuration/2).SetEase(animationEase).SetUpdate(true);
    }

    /// <summary>
    /// Does nothing when no DataPlayer is in the scene.
    /// </summary>
    void PauseGame()
    {
        var dataplayer = FindObjectOfType<DataPlayer>();
        if (dataplayer != null) dataplayer.Pause();
    }

    void ResumeGame()
    {
        var dataplayer = FindObjectOfType<DataPlayer>();
        if (dataplayer != null) dataplayer.Play();
    }

    void ResetSmallTutoGraph()
    {
        foreach (var item in _smallTutoGraph)
        {
            item.ResetAnim();
        }
    }
    
    /// <summary>
    /// Each graph gets the base time plus a random offset from graphTimeModif and a random delay
    /// from graphDelay, so the cards do not animate in lockstep.
    /// </summary>
    void LaunchSmallTutoGraph()
    {
        foreach (var item in _smallTutoGraph)
        {
            item.AnimationTime = _intialGraphAnimationTime + Random.Range(graphTimeModif.x, graphTimeModif.y);
            item.AnimationDelay = Random.Range(graphDelay.x, graphDelay.y);
            item.StartAnim();
        }
    }

    void DisableTutoArrows()
    {
        foreach (var textualTuto in createdTextualTuto)
        {
            textualTuto.DisableArrows();
        }
    }
    
    /// <summary>
    /// A zero delay enables the arrows at once. Any other delay uses a DOTween delayed call that
    /// ignores timeScale and enables whichever pages exist when it fires.
    /// </summary>
    void EnableTutoArrows(float delay = 0f)
    {
        if (delay == 0)
        {
            foreach (var textualTuto in createdTextualTuto)
            {
                textualTuto.EnableArrows();
            }
        }
        else
        {
            DOVirtual.DelayedCall(delay, () =>
            {
                foreach (var textualTuto in createdTextualTuto)
                {
                    textualTuto.EnableArrows();
                }
            }).SetUpdate(true);
        }
    }

    /// <summary>
    /// Destroy is deferred to the end of the frame, but the list is cleared at once, so later code
    /// in the same frame already sees no pages.
    /// </summary>
    void DestroyPreviousTutos()
    {    
        foreach (var item in createdTextualTuto)
        {
            Destroy(item.gameObject);
        }
        createdTextualTuto.Clear();
    }
    
    #endregion
    
    #region Textual Tutos

    /// <summary>
    /// Rebuilds the pages for one card: one prefab instance per tutoCount, with text from keys
    /// tutoKey+"1", tutoKey+"2" and so on. Each page is placed to the right at its page number
    /// times the stride, then the view slides to page 1.
    /// </summary>
    public void ShowTuto(TextualTutoSmall textualTutoSmall)
    {
        currentTutoSmall = textualTutoSmall;
        DestroyPreviousTutos();
        bigTutosPanel.gameObject.SetActive(true);
        // Stays -1 when no "Descendant" key exists; when the text exists but is not an integer,
        // TryParse sets it to 0.
        int descendantTuto = -1;
        if (LocalizationManager.Singleton.HasText(textualTutoSmall.tutoKey + "Descendant"))
            int.TryParse(LocalizationManager.Singleton.GetText(textualTutoSmall.tutoKey + "Descendant"), out descendantTuto);
        
        for (int i = 0; i < textualTutoSmall.tutoCount; i++)
        {
            var bigTuto = Instantiate(bigTutoPrefab, bigTutoPrefab.transform.position, bigTutoPrefab.transform.rotation, bigTutosPanel);
            var bigTutoComponent = bigTuto.GetComponent<TextualTuto>();
            var bigTutoRectTransform = bigTuto.GetComponent<RectTransform>();
            
            createdTextualTuto.Add(bigTutoComponent);
            
            string text = LocalizationManager.Singleton.GetText(textualTutoSmall.tutoKey + (i+1));
            // A page gets the descendant graph when its number is at least descendantTuto. With 3,
            // pages 1 and 2 get false and page 3 onward gets true; with -1 or 0, every page gets
            // true.
            bool descendantGraph = descendantTuto > i+1 ? false : true;
            // The card's sibling index picks the matching graph child inside the page, so the
            // cards and the graph children must share the same order.
            bigTutoComponent.Setup(textualTutoSmall.tutoTitle.text, text,textualTutoSmall.tutoCount, i+1, textualTutoSmall.transform.GetSiblingIndex(),descendantGraph);
            // Measured from the instance, which replaces the value computed from the prefab in
            // Start.
            _tutoPanelWidth = bigTutoRectTransform.rect.width + panelSpacing;
            // With a stride of 1000, page 1 sits at x 1000 and page 2 at x 2000.
            bigTutoRectTransform.anchoredPosition3D = new Vector3(_tutoPanelWidth * (i+1), 0, 0);
        }
        
        GoToTuto(1);
    }

   

    /// <summary>
    /// Takes a 1-based page number. It resets that page's graph, slides this rect to minus stride
    /// times the number, then starts the graph when the slide ends. For page 2 with a stride of
    /// 1000, the rect goes to x -2000, which puts the page where the card list sits at x 0.
    /// </summary>
    public void GoToTuto(int position)
    {
        currentTextualTuto = createdTextualTuto[position-1];
        currentTextualTuto.OnShowStart();
        _rectTransform.DOAnchorPosX(- _tutoPanelWidth * position, animationDuration).SetEase(animationEase).SetUpdate(true)
            .OnComplete(() => currentTextualTuto.OnShowEnd());
    }

    /// <summary>
    /// Clearing currentTextualTuto makes the next positive swipe reopen page 1. DOKill stops tweens
    /// on this rect without firing their OnComplete, so an unfinished page slide will not start its
    /// graph.
    /// </summary>
    public void GoSmallTutos()
    {
        currentTextualTuto = null;
        _rectTransform.DOKill();
        _rectTransform.DOAnchorPosX(0, animationDuration).SetEase(animationEase).SetUpdate(true);
    }

    #endregion


}
