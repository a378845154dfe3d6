/*
 * Opens the configured URL when the Button on the same object is clicked, and logs an error
 * instead when the field is empty.
 */
using UnityEngine;
using UnityEngine.UI;

public class OpenURL : MonoBehaviour
{
    public string url;

    private void Start()
    {
        GetComponent<Button>().onClick.AddListener(() => OpenUrl());
    }

    public void OpenUrl()
    {
        if (url == string.Empty)
        {
            Debug.LogError("No URL!", this);
            return;
        }
        
        Application.OpenURL(url);
    }
}
