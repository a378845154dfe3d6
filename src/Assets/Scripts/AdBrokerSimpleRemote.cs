/*
 * Fills a broker ad from a remote folder whose base address is given to Setup. Setup stores the
 * base url and local cache folder, starts coroutines on GameManager that fetch Website.txt, two
 * color files and Content_Localized.txt from that base, and points the logo RemoteImage at
 * Logo.png. Each fetched file updates one piece of state, and the coroutines finish in no fixed
 * order. Localized images are matched by language name to entries in contents, which receive their
 * url and folder before they are activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.UI;

public class AdBrokerSimpleRemote : AdBroker
{
    [Header("UI")]
    public Image logoBackground;

    [Header("Remote Images")]
    public RemoteImage logoRemoteImage;

    [Header("Colors")]
    public Color logoBackgroundColor;
    public Color buttonsColor;

    /// <summary>
    /// Links a language name from Content_Localized.txt to the RemoteImage that shows that
    /// language's content.
    /// </summary>
    [Serializable]
    public class LocalizedContent
    {
        public string language;
        public RemoteImage remoteImage;
        public string website;
    }

    [Header("Remote")]
    [ReadOnly]
    public string url = string.Empty;
    [ReadOnly]
    public string folderPath = string.Empty;
    public List<LocalizedContent> contents = new List<LocalizedContent>();

    /// <summary>
    /// folderLink becomes the save folder for every RemoteImage this broker configures.
    /// </summary>
    public override void Setup(string url, string folderLink = null)
    {
        this.url = url;
        folderPath = folderLink;

        Debug.Log(folderLink);

        // The coroutines run on GameManager, so they are hosted by that object rather than this
        // broker.
        GameManager.Instance.StartCoroutine(GetWebsite());
        GameManager.Instance.StartCoroutine(GetBackgroundColor());
        GameManager.Instance.StartCoroutine(GetButtonsColor());
        SetLogoLink();
        GameManager.Instance.StartCoroutine(SetContentsLinks());
    }

    IEnumerator GetWebsite()
    {
        var finalUrl = url + "/Website.txt";
        var www = new WWW(finalUrl);
        yield return www;

        // adWebsite is replaced only when the request had no error; otherwise it keeps its
        // previous value.
        if (string.IsNullOrEmpty(www.error))
            adWebsite = www.text;
        www.Dispose();
    }

    IEnumerator GetBackgroundColor()
    {
        var finalUrl = url + "/Color_Background.txt";
        var www = new WWW(finalUrl);
        yield return www;

        // The parse result is not checked; whatever value the out parameter holds is assigned to
        // the logo background.
        ColorUtility.TryParseHtmlString(www.text, out logoBackgroundColor);
        logoBackground.color = logoBackgroundColor;
        www.Dispose();
    }

    IEnumerator GetButtonsColor()
    {
        var finalUrl = url + "/Color_Buttons.txt";
        var www = new WWW(finalUrl);
        yield return www;

        // buttonsColor is only stored here; nothing in this class applies it.
        ColorUtility.TryParseHtmlString(www.text, out buttonsColor);
        www.Dispose();
    }

    void SetLogoLink()
    {
        // url and folder are assigned before the image object is activated.
        logoRemoteImage.forceSaveFolder = true;
        logoRemoteImage.folderPath = folderPath;
        var finaUrl = url + "/Logo.png";
        logoRemoteImage.url = finaUrl;
        logoRemoteImage.gameObject.SetActive(true);
    }

    IEnumerator SetContentsLinks()
    {
        var finalUrl = url + "/Content_Localized.txt";

        var www = new WWW(finalUrl);
        yield return www;

        // Tabs and line breaks are stripped, so entries are split only on ';' and each entry is
        // "language,file"; e.g. "English,en.png;French,fr.png" gives English the image url/en.png.
        string text = Regex.Replace(www.text, @"\t|\n|\r", string.Empty);
        www.Dispose();
        Debug.Log(text);

        string[] splittedText = text.Split(';');
        foreach (var line in splittedText)
        {
            var lang = line.Split(',');
            // Entries without a comma are skipped, and any parts after the second are ignored.
            if (lang.Length < 2)
                continue;
            var language = lang[0];
            var content = lang[1];

            foreach (var c in contents)
            {
                // The comparison is exact and case-sensitive, and only the first entry with that
                // language in contents is configured.
                if (c.language == language)
                {
                    c.remoteImage.forceSaveFolder = true;
                    c.remoteImage.folderPath = folderPath;
                    var finaUrl = url + "/" + content;
                    c.remoteImage.url = finaUrl;

                    c.remoteImage.gameObject.SetActive(true);
                    break;
                }
            }
        }
    }
}
