/*
 * Fills this object's Image with a picture from a URL and caches it as a PNG file on disk. The URL
 * comes from Unity Remote Settings or is set directly. Start builds the URL and cache path. Setup
 * then either loads from StreamingAssets, loads the cached file or downloads, and it runs again
 * whenever Remote Settings update. Nothing loads when GameManager has remote settings turned off.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Sirenix.OdinInspector;
using System.IO;

public class RemoteImage : MonoBehaviour
{
    [Header("Settings")]
    public bool useRemote = true;

    [ShowIf("useRemote")]
    public string remoteKey = "Test_Image";

    [HideIf("useRemote")]
    public string url;

    [Header("Save Folder")]
    public bool forceSaveFolder;

    [ShowIf("forceSaveFolder")]
    public string folderPath;

    private string _url;
    private string _filePath;

    private Image _image;

    private void Start()
    {
        _image = GetComponent<Image>();
        _image.preserveAspect = true;

        if (!GameManager.Instance.useRemoteSettings)
            return;

        if (useRemote)
        {
            if (!RemoteSettings.HasKey(remoteKey))
            {
                Debug.Log("Wrong Remote Key!", this);
                return;
            }
            _url = RemoteSettings.GetString(remoteKey);
        }
        else
        {
            _url = url;
        }

        // An empty URL hides the whole object.
        if (_url == string.Empty)
        {
            Debug.Log("No URL!", this);
            gameObject.SetActive(false);
            return;
        }

        // The cache name is the text after the last slash plus .png; for example, a/b/banner gives
        // banner.png.
        string fileName = _url.Substring(_url.LastIndexOf("/") + 1);

        if (forceSaveFolder)
            _filePath = folderPath + "/" + fileName + ".png";
        else
            _filePath = Application.persistentDataPath + "/" + fileName + ".png";


        Debug.Log("_url: " + _url, this);
        Debug.Log("_filePath: " + _filePath, this);

        RemoteSettings.Updated += Setup;
        Setup();
    }

    private void Setup()
    {
        //Local
        if (!useRemote && url.Contains("StreamingAssets"))
        {
            LoadStreamingSprite();
            return;
        }

        //remote key or not local file (online or already save)
        if (!File.Exists(_filePath) || !PlayerPrefs.HasKey(_url) || _url != PlayerPrefs.GetString(_url))
        {
            // The stored value always equals the URL, so in effect a download runs when the file
            // is missing or the URL was never recorded.
            StartCoroutine(DownloadSprite());
        }
        else
        {
            LoadSprite();
        }

        // Recorded before any download finishes. If the request then returns an error, the old
        // file is already deleted, so the next Setup downloads again.
        PlayerPrefs.SetString(_url, _url);
    }

    private void LoadStreamingSprite()
    {
        WWW www = new WWW(url);
        while (!www.isDone) ;
        _image.sprite = Sprite.Create(www.texture, new Rect(0, 0, www.texture.width, www.texture.height), Vector2.zero);
    }

    private void LoadSprite()
    {
        Debug.Log("Load file at " + _filePath);

        var bytes = File.ReadAllBytes(_filePath);
        Texture2D texture = new Texture2D(2, 2);
        // The 2x2 size is a placeholder; LoadImage resizes the texture to the decoded image.
        texture.LoadImage(bytes);

        // A zero pivot puts the sprite's origin at its bottom-left corner.
        _image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
    }

    private IEnumerator DownloadSprite()
    {
        // With no network, the cached file is left as it is and the image keeps its current
        // sprite.
        if (NoInternetConnection())
        {
            yield break;
        }

        Debug.Log("Download");

        if (File.Exists(_filePath))
            File.Delete(_filePath);

        using (WWW www = new WWW(_url))
        {
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
                yield break;

            var texture = www.texture;
            var bytes = texture.EncodeToPNG();
            // The downloaded texture is encoded as PNG before saving, whatever format the server
            // sent.
            File.WriteAllBytes(_filePath, bytes);

            _image.sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero);
        }
    }

    private void OnDestroy()
    {
        RemoteSettings.Updated -= Setup;
    }

    private bool NoInternetConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("No internet connection!", this);
            return true;
        }
        return false;
    }
}
