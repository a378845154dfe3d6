/*
 * A broker shown by AdBrokerDisplay, picked by its showing chance
 */

using UnityEngine;
using UnityEngine.UI;

public class AdBroker : MonoBehaviour
{
    [Header("Showing")]
    public int showingChance = 1;

    [Header("Broker")]
    public Text title;
    public string adWebsite;

    [Header("Expanded")]
    public GameObject expandedObject;
    public CanvasGroup expandedCanvasGroup;

    public virtual void Setup(string url, string folderLink = null)
    {
    }
}
