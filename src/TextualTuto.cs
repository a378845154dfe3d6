/*
 * One tutorial page. MenuTextualTutorials instantiates it and calls Setup, which fills the title
 * and text, chooses and enables a graph, and builds the pagination markers. The menu calls
 * OnShowStart and OnShowEnd around a slide to reset and play the graph. Arrow clicks and the
 * menu's swipes call GoLeft and GoRight, which ask the menu for the neighbouring page, or for the
 * card list when moving past either end.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class TextualTuto : MonoBehaviour
{
    /// <summary>
    /// 1-based page number set by Setup; GoLeft and GoRight compare it with 1 and with the card's
    /// tutoCount.
    /// </summary>
    public int position;
    [Header("Text")]
    public Text tutoTitle;
    public Text tutoDescription;

    [Header("Graph")]
    public Transform curvesParent;
    public Vector2 graphPositions = new Vector2(-64f, 255f);
    
    [Header("Pagination")]
    public Transform paginationParent;
    public GameObject paginationPrefab;
    
    [Header("Arrows")] 
    public Transform arrowsParent;
    private Button _rightArrow;
    private Button _leftArrow;

    private GraphRenderer _graphRenderer;
    private MenuTextualTutorials _menuTextualTuto;

    #region Initialisations
   
    /// <summary>
    /// Child 0 of arrowsParent must be the right arrow and child 1 the left arrow.
    /// </summary>
    private void Start()
    {
        _menuTextualTuto = FindObjectOfType<MenuTextualTutorials>();
        _rightArrow = arrowsParent.GetChild(0).GetComponent<Button>();
        _leftArrow = arrowsParent.GetChild(1).GetComponent<Button>();
        _rightArrow.onClick.AddListener(()=>
        {
            // The click acts 0.01 s later and only if the arrow is still interactable, so a swipe
            // that disabled the arrows in that window blocks it.
            DOVirtual.DelayedCall(0.01f, () =>
            {
                if (_rightArrow.interactable)
                {
                    GoRight();
                }
            });
            
        });
        _leftArrow.onClick.AddListener(()=>
        {
            DOVirtual.DelayedCall(0.01f, () =>
            {
                 if (_leftArrow.interactable)
                {
                    GoLeft();
                }
            });
           
        });
    }

    /// <summary>
    /// Call once per instance: curvesParent is replaced by one of its children, so a second call
    /// would go one level deeper. Setup runs right after instantiation, before Start, so it looks
    /// up the menu itself.
    /// </summary>
    public void Setup(string title, string description, int panelsCount, int position, int tutoChildIndex, bool descendantGraph = false)
    {
        if(_menuTextualTuto == null) _menuTextualTuto = FindObjectOfType<MenuTextualTutorials>();
        tutoTitle.text = title;
        tutoDescription.text = description;
        // For Arabic, the description's ArabicText component is initialized and asked to fix the
        // text for UI.
        if(LocalizationManager.Singleton.CurrentLang == SystemLanguage.Arabic.ToString())
        {
            tutoDescription.GetComponent<ArabicText>().Start();
            tutoDescription.GetComponent<ArabicText>().FixTextForUI(description);
        }
        
        this.position = position;
        // Graph
        if (descendantGraph)
        {
            // Child 1 holds the descendant graphs and child 0 the others; inside that group, child
            // tutoChildIndex is this card's graph.
            curvesParent = curvesParent.GetChild(1);
        }
        else
        {
            curvesParent = curvesParent.GetChild(0);
        }
        curvesParent.GetChild(tutoChildIndex).gameObject.SetActive(true);
        _graphRenderer = curvesParent.GetChild(tutoChildIndex).GetComponent<GraphRenderer>();
        // Clear
        foreach (Transform child in paginationParent)
        {
            // Destroy is deferred, so old markers last until the frame ends.
            Destroy(child.gameObject);
        }
        
        // Fill
        for (int i = 0; i < panelsCount; i++)
        {
            // Builds panelsCount markers in order; the marker whose 1-based index equals position
            // has its first child turned off, for example the second of three for page 2.
            var pagination = Instantiate(paginationPrefab, paginationPrefab.transform.position, paginationPrefab.transform.rotation, paginationParent);
            // We have to desactivate it directly because of the GenericToggle.
            if (i+1 == position)
            {
                pagination.transform.GetChild(0).gameObject.SetActive(false);
            }
        }
    }

    #endregion

    #region Animations

    /// <summary>
    /// Resets the graph before the slide to this page; OnShowEnd starts it once the slide
    /// completes.
    /// </summary>
    public void OnShowStart()
    {
        _graphRenderer.ResetAnim();
    }

    public void OnShowEnd()
    {
        _graphRenderer.StartAnim();
    }

    /// <summary>
    /// Called by the menu around swipes so that arrow clicks in the same window are dropped.
    /// </summary>
    public void DisableArrows()
    {
        _rightArrow.interactable = false;
        _leftArrow.interactable = false;
    }
    
    public void EnableArrows()
    {
        _rightArrow.interactable = true;
        _leftArrow.interactable = true;
    }

    #endregion

    #region Navigation

    /// <summary>
    /// From page 1 returns to the card list; otherwise goes to the previous page.
    /// </summary>
    [ButtonGroup("A")]
    public void GoLeft()
    {
        if (position == 1)
        {
            _menuTextualTuto.GoSmallTutos();
        }
        else
        {
            _menuTextualTuto.GoToTuto(position - 1);
        }
    }

    /// <summary>
    /// From the last page, as given by the menu's current card tutoCount, returns to the card list
    /// instead of wrapping to page 1.
    /// </summary>
    [ButtonGroup("A")]
    public void GoRight()
    {
        if (position == _menuTextualTuto.currentTutoSmall.tutoCount)
        {
            _menuTextualTuto.GoSmallTutos();
        }
        else
        {
            _menuTextualTuto.GoToTuto(position + 1);
        }
    }

    #endregion
    
   
    
}
