/*
 * Starts the tutorial on click, or when MainMenu calls LoadTuto, by loading gameplayTutoLevelData
 * in tutorial mode.
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadGameplayTuto : MonoBehaviour
{
    public LevelData gameplayTutoLevelData;
    private Button _btn;
    private MainMenu _menu;
    void Start()
    {
        _menu = FindObjectOfType<MainMenu>();
        _btn = GetComponent<Button>();
        _btn.onClick.AddListener(LoadTuto);
    }

    public void LoadTuto()
    {
        // Looked up again because MainMenu.Start may call LoadTuto before this Start has run.
        _menu = FindObjectOfType<MainMenu>();
        _menu.LoadLevel(gameplayTutoLevelData, true);
    }
}
