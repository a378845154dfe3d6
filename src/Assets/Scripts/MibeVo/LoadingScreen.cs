/*
 * Runs a loading sequence from its own scene. After a startup delay it plays a video, fades a
 * panel to opaque and additively loads sceneToLoad. It then waits, fades the panel out, hides its
 * canvas and unloads its own scene. All waits and tweens use unscaled time, so a zero timeScale
 * does not stall the sequence. PassLoading stops the sequence and jumps straight to another scene.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Video;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Sirenix.OdinInspector;

namespace MibeVo
{
    public class LoadingScreen : MonoBehaviour
    {
        [Header("Scene")]
        public string sceneToLoad;

        [Header("Panels")]
        public Image fadePanel;
        public SpriteRenderer background;

        [Header("Pass Loading")]
        public bool canPassLoading;

        [ShowIf("canPassLoading")]
        public string passLoadingScene;

        [Header("Duration")]
	    public float startupDelay = 0.5f;
	    public float fadeOutDuration = 0.5f; 
	    public float waitLoadingDuration = 2f;

        [Header("Fade")]
        public bool fadeInWithEnding = true;
        public bool fadeWithEnding = true;

        [HideIf("fadeWithEnding")]
        public float fadeOutDelay = 1;

        private VideoPlayer _videoPlayer;
        private GameObject _canvas;
        /// <summary>
        /// Name of the scene that holds this loader, taken in Start and unloaded at the end of
        /// Loading.
        /// </summary>
        private string _sceneName;

        void Start()
        {
            _videoPlayer = GetComponent<VideoPlayer>();
            _videoPlayer.playOnAwake = false;

            _canvas = fadePanel.GetComponentInParent<Canvas>().gameObject;
            _sceneName = gameObject.scene.name;

            StartCoroutine(Loading());
        }

        IEnumerator Loading()
        {
            yield return new WaitForSecondsRealtime(startupDelay);
            _videoPlayer.Play();
            if (fadeWithEnding)
            {
                // Waits for the full clip length when the fade is tied to the end of the video.
                yield return new WaitForSecondsRealtime((float)_videoPlayer.clip.length);
            }
            else
            {
                yield return new WaitForSecondsRealtime(fadeOutDelay);
            }

            // With fadeInWithEnding, the cover fade runs before the load. Otherwise it runs after
            // the load and the waitLoadingDuration pause. Either way, the video and background
            // switch off only once the panel is fully opaque.
            if (fadeInWithEnding)
                fadePanel.DOFade(1, fadeOutDuration).SetUpdate(true).OnComplete(() =>
                {

                    _videoPlayer.Stop();
                    _videoPlayer.enabled = false;
                    background.enabled = false;
                });

            yield return new WaitForSecondsRealtime(fadeOutDuration);
            // Yielding the async operation holds the coroutine until the scene has finished
            // loading.
            yield return SceneManager.LoadSceneAsync(sceneToLoad, LoadSceneMode.Additive);
            yield return new WaitForSecondsRealtime(waitLoadingDuration);

            if (!fadeInWithEnding)
            {
                fadePanel.DOFade(1, fadeOutDuration).SetUpdate(true).OnComplete(() =>
                {
                    _videoPlayer.Stop();
                    _videoPlayer.enabled = false;
                    background.enabled = false;
                });
                yield return new WaitForSecondsRealtime(fadeOutDuration);
            }

            fadePanel.DOFade(0, fadeOutDuration).SetUpdate(true);

            // The canvas is hidden halfway through the fade-out and the loader scene is unloaded
            // at its end; with the default 0.5 s, that is after 0.25 s and then another 0.25 s.
            yield return new WaitForSecondsRealtime(fadeOutDuration * 0.5f);

            if (_canvas != null)
                _canvas.SetActive(false);

            yield return new WaitForSecondsRealtime(fadeOutDuration * 0.5f);
            SceneManager.UnloadSceneAsync(_sceneName);
        }

        public void PassLoading()
        {
            if (!canPassLoading)
                return;
            if (passLoadingScene == string.Empty)
                return;
            StopAllCoroutines();
            // Single-mode load, which replaces all open scenes, this one included.
            SceneManager.LoadScene(passLoadingScene);
        }
    }
}
