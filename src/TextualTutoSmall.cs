/*
 * A card in the tutorial list. Its button counts how many numbered localized texts exist for
 * tutoKey and asks the menu to build that many pages. It also sets the title's TextLocalization
 * key to tutoKey.
 */
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class TextualTutoSmall : MonoBehaviour
{
    [Header("Title")]
    public Text tutoTitle;

    [Header("Graph")] 
    public Transform graphTransform;
    
    private Button _button;

    [Header("Tuto Keys")] 
    public string tutoKey;
    /// <summary>
    /// Set in the inspector, but GetTutoCount recomputes it on every click.
    /// </summary>
    public int tutoCount = 1;
    
    private MenuTextualTutorials _menuTextualTuto;

    private void Awake()
    {
        _menuTextualTuto = FindObjectOfType<MenuTextualTutorials>();
        _button = GetComponent<Button>();
        _button.onClick.AddListener(ButtonClick);
        SetTitle();
    }

    /// <summary>
    /// Counts consecutive keys tutoKey+"1", tutoKey+"2" and so on, stopping at the first gap. With
    /// A1, A2 and A3 present and A4 missing it gives 3; a gap at A2 gives 1 even if A3 exists; a
    /// missing A1 gives 0.
    /// </summary>
    void GetTutoCount()
    {
        tutoCount = 0;

        while (LocalizationManager.Singleton.HasText(tutoKey + (tutoCount + 1).ToString()))
        {
            tutoCount++;
        }
    }

    void ButtonClick()
    {
        // Recounted on every click, so the count reflects the localization data at that moment.
        GetTutoCount();
        _menuTextualTuto.ShowTuto(this);
    }



    public void SetTitle()
    {
        tutoTitle.GetComponent<TextLocalization>().key = tutoKey;
    }
    
    /// <summary>
    /// Editor button that reapplies the title key of every card in the scene.
    /// </summary>
    [ButtonGroup]
    void UpdateTitle()
    {
        foreach (var item in FindObjectsOfType<TextualTutoSmall>())
        {
            item.SetTitle();
        }
    }
    
   
}
