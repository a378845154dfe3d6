/*
 * Moves between the main menu and an additively loaded gameplay scene. LoadLevel locks the menu,
 * raises a start event and loads "Game" or "Tutorial". It then slides the menu left by its own
 * width, hides it and shows the banner; the loaded event fires when the slide ends. While a level
 * is open, back input calls ReloadMainMenu, which slides the menu back, unloads the scene after
 * the slide and raises the menu events. Level buttons stay hidden until the "TutorialComplete"
 * pref exists.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using UnityEngine.SceneManagement;
using System;
using UniRx;
using UnityEngine.UI;

public class MainMenu : MonoBehaviour
{
	public bool isLoading = false;
	public bool isInTutorial = false;

	public event Action OnMainMenuLoaded;
	public event Action OnMainMenuStartLoading;

	public event Action OnLevelLoaded;
	public event Action OnLevelStartLoading;

	public event Action OnTutoLoaded;
	public event Action OnTutoStartLoading;

	[Header("UI")]
	public RectTransform UITransform;

	[Header("Animation Duration")]
	public float _animationDuration = 0.4f;

	[Header("Banner Elements")]
	public RectTransform backMenu;
	public RectTransform actionName;

	[Header("Tuto")]
	public LoadGameplayTuto loadGameplayTuto;

	/// <summary>
	/// _quitLevelEvent holds the back-to-menu subscription while a level is open; _quitGame holds
	/// the menu-side back subscription and is cleared when a level starts loading.
	/// </summary>
	CompositeDisposable _quitLevelEvent = new CompositeDisposable();
	CompositeDisposable _quitGame = new CompositeDisposable();

	GameManager _gameManager;
	string _activeScene;

	CanvasGroup _uiCanvas;
	InputManager _inputs;
	LevelSelector[] _levels = new LevelSelector[0];

	float _backMenuInitialX;
	float _actionNameInitialX;

	void Awake()
	{
		_gameManager = GameManager.Instance;
		_uiCanvas = UITransform.GetComponent<CanvasGroup>();
		_inputs = InputManager.Instance;
		_levels = GetComponentsInChildren<LevelSelector>();

		_backMenuInitialX = backMenu.anchoredPosition.x;
		_actionNameInitialX = actionName.anchoredPosition.x;

		RectMask2D rect = GetComponentInChildren<RectMask2D>();
		// The first RectMask2D among the children stays off for 4 seconds after Awake, so its
		// content is not clipped during that time.
		rect.enabled = false;
		DOVirtual.DelayedCall(4.0f, () =>
		{
			rect.enabled = true;
		});

		HideBannerElements();


		if (!PlayerPrefs.HasKey("TutorialComplete"))
		{
			foreach (var level in _levels)
			{
				level.gameObject.SetActive(false);
			}
		}
	}

	public void TutorialComplete()
	{
		PlayerPrefs.SetInt("TutorialComplete", 1);

		foreach (var level in _levels)
		{
			level.gameObject.SetActive(true);
		}
	}

	void Start()
	{
		_inputs.OnBackObservable.Subscribe(x =>
		{
		}).AddTo(_quitGame);


		// With no tutorial pref, the tutorial starts automatically on launch.
		if (!PlayerPrefs.HasKey("TutorialComplete"))
		{
			loadGameplayTuto.LoadTuto();
		}
	}

	void HideMainMenu(Action callback = null, bool reloadMenuInput = true)
	{
		// Relative move: at X 0 with a width of 1080 the menu ends at -1080. ReloadMainMenu
		// returns it to an absolute X of 0.
		UITransform.DOAnchorPosX(-Mathf.Abs(UITransform.rect.width), _animationDuration).SetUpdate(UpdateType.Normal, true).SetRelative(true)
				.OnComplete(() =>
				{
					if (callback != null)
					{
						callback();
					}

					if (reloadMenuInput)
					{
						// Subscribed only after the slide completes, so back input cannot return
						// to the menu mid-transition; ReloadMainMenu clears it.
						_inputs.OnBackObservable.Subscribe(x =>
						{
							ReloadMainMenu();
						}).AddTo(_quitLevelEvent);
					}
					DisableMenuUI(true);
				});
	}

	public void HideBannerElements()
	{
		// Each banner element is pushed 200 units off its side, then deactivated.
		// ShowBannerElements reactivates them before tweening back to the X values captured in
		// Awake.
		backMenu.DOAnchorPosX(-200, _animationDuration).SetUpdate(UpdateType.Normal, true)
				.OnComplete(() =>
				{
					backMenu.gameObject.SetActive(false);
				});

		actionName.DOAnchorPosX(200, _animationDuration).SetUpdate(UpdateType.Normal, true)
				.OnComplete(() =>
				{
					actionName.gameObject.SetActive(false);
				});
	}

	public void ShowBannerElements()
	{
		backMenu.gameObject.SetActive(true);
		actionName.gameObject.SetActive(true);

		backMenu.DOAnchorPosX(_backMenuInitialX, _animationDuration).SetUpdate(UpdateType.Normal, true);
		actionName.DOAnchorPosX(_actionNameInitialX, _animationDuration).SetUpdate(UpdateType.Normal, true);
	}

	public void LoadLevel(LevelData Level, bool loadTuto = false)
	{
		StartCoroutine(LoadLevelCoroutine(Level, loadTuto));
	}

	IEnumerator LoadLevelCoroutine(LevelData Level, bool loadTuto = false)
	{
		isLoading = true;

		DisableMenuUI(false);

		_quitGame.Clear();
		_gameManager.ActiveLevel = Level;
		isInTutorial = loadTuto;

		// Only one start event fires, chosen by loadTuto; each is null-checked because it may have
		// no subscribers.
		if (!loadTuto && OnLevelStartLoading != null)
		{
			OnLevelStartLoading();
		}
		else if (loadTuto && OnTutoStartLoading != null)
		{
			OnTutoStartLoading();
		}

		string sceneToLoad = loadTuto ? "Tutorial" : "Game";

		if (isInTutorial)
		{
			UnityEngine.Analytics.Experimental.AnalyticsEvent.TutorialStart();
		}

		// Waits for the additive load to finish; the scene name is kept so ReloadMainMenu can
		// unload it.
		yield return SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
		_activeScene = sceneToLoad;

		// The loaded event is read after the load and runs from HideMainMenu's completion
		// callback.
		var callback = loadTuto ? OnTutoLoaded : OnLevelLoaded;
		HideMainMenu(callback);
		ShowBannerElements();

		isLoading = false;
	}

	public void ReloadMainMenu()
	{
		if (isInTutorial)
		{
			// Leaving the tutorial by any path marks it complete and reveals the level buttons.
			TutorialComplete();
		}

		if (OnMainMenuStartLoading != null)
		{
			OnMainMenuStartLoading();
		}

		_quitLevelEvent.Clear();

		EnableMenuUI(true);
		HideBannerElements();

		UITransform.DOAnchorPosX(0, _animationDuration).SetUpdate(UpdateType.Normal, true).SetEase(Ease.InOutSine, 3f)
						.OnComplete(() =>
						{
							// The gameplay scene is unloaded only once the menu has slid back over
							// it.
							SceneManager.UnloadSceneAsync(_activeScene);
							isInTutorial = false;

							if (OnMainMenuLoaded != null)
							{
								OnMainMenuLoaded();
							}
						});

		// Cleared right away, before the slide and the unload have finished.
		_gameManager.ActiveLevel = null;

		_inputs.OnBackObservable.Subscribe(x =>
		{
		}).AddTo(_quitGame);
	}

	public void OnMainMenuLoadedVoid()
	{
		if (OnMainMenuLoaded != null)
		{
			OnMainMenuLoaded();
		}
	}

	private void OnDestroy()
	{
		_quitLevelEvent.Dispose();
		_quitGame.Dispose();
	}

	public void DisableMenuUI(bool hide)
	{
		// Interactivity always changes; alpha changes only when hide is true.
		_uiCanvas.interactable = false;

		if (hide)
		{
			_uiCanvas.alpha = 0;
		}
	}

	public void EnableMenuUI(bool hide)
	{
		_uiCanvas.interactable = true;

		if (hide)
		{
			_uiCanvas.alpha = 1;
		}
	}
}
