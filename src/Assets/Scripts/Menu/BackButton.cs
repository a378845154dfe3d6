/*
 * When the attached Button is clicked, reloads the main menu through the MainMenu found in the
 * scene at Start.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;

[RequireComponent(typeof(Button))]
public class BackButton : MonoBehaviour
{
    private Button _btn;
    private MainMenu _mainMenu;

    void Start()
    {
        _mainMenu = FindObjectOfType<MainMenu>();
        _btn = GetComponent<Button>();

        _btn.onClick.AsObservable().Subscribe(x =>
        {
            _mainMenu.ReloadMainMenu();
        });
    }
}
