/*
 * Extends the broker ad so its entries come from remote data instead of fixed children. In Awake
 * it hides itself when the device reports no network; otherwise, if GameManager enables remote
 * settings, it reads comma-separated folder names from the "Brokers_Simple" and "Brokers_Complex"
 * remote keys. It then deletes cached folders under persistentDataPath that the previous run
 * listed and the new lists drop, and creates one simple broker child per name, each given a remote
 * URL and a local folder. Finally the raw lists are saved to PlayerPrefs for the next run's
 * comparison. Awake runs before the inherited Start, so GetBrokers there already finds the new
 * children.
 */
using System.Collections.Generic;
using System.IO;
using Sirenix.OdinInspector;
using UnityEngine;

public class AdBrokerDisplayRemote : AdBrokerDisplay
{
    [Header("Brokers Prefab")]
    public GameObject simpleBroker;
    public GameObject complexBroker;

    [Header("Url")]
    public bool useLocalFiles = false;
    [Multiline]
    public string simpleBrokersUrl;
    [Multiline]
    public string complexBrokersUrl;

    [Header("Brokers Count")]
    [ReadOnly]
    public int simpleBrokersCount;
    [ReadOnly]
    public int complexBrokersCount;

    [Header("Remote")]
    public bool showSimpleBrokers = true;
    public bool showComplexBrokers = true;
    [ReadOnly]
    public List<string> simpleBrokersList = new List<string>();
    [ReadOnly]
    public List<string> complexBrokersList = new List<string>();

    private void Awake()
    {
        if (NoInternetConnection())
        {
            gameObject.SetActive(false);
            return;
        }

        // Without remote settings nothing is created or deleted, and the lists saved in
        // PlayerPrefs keep their old values.
        if (!GameManager.Instance.useRemoteSettings)
            return;

        string[] simpleBrokers = RemoteSettings.GetString("Brokers_Simple").Split(',');
        string[] complexBrokers = RemoteSettings.GetString("Brokers_Complex").Split(',');

        foreach (var b in simpleBrokers)
        {
            // Splitting an empty string gives one empty entry, so filtering blanks turns "" into
            // an empty list and "A,,B" into [A, B].
            if (b != string.Empty)
                simpleBrokersList.Add(b);
        }

        foreach (var b in complexBrokers)
        {
            if (b != string.Empty)
                complexBrokersList.Add(b);
        }

        // Deletion compares against the lists saved by the previous run, so it must happen before
        // the SetString calls below overwrite them.
        DeleteOldSimpleBrokers();
        DeleteOldComplexBrokers();
        DownloadSimpleBrokers();
        PlayerPrefs.SetString("simpleBrokersList", RemoteSettings.GetString("Brokers_Simple"));
        PlayerPrefs.SetString("complexBrokersList", RemoteSettings.GetString("Brokers_Complex"));
    }

    /// <summary>
    /// Example: saved "A,B" and current [B, C] delete the folder A with all its contents; an empty
    /// current list returns early, so a blank remote value keeps every cached folder.
    /// </summary>
    private void DeleteOldSimpleBrokers()
    {
        string[] previousList = PlayerPrefs.GetString("simpleBrokersList").Split(',');
        var dir = Application.persistentDataPath +"/";

        if (simpleBrokersList.Count == 0 || previousList.Length == 0)
            return;

        foreach (var item in previousList)
        {
            // An empty saved value splits into a single empty entry, which this test skips.
            if (item != string.Empty && !simpleBrokersList.Contains(item))
                Directory.Delete(dir + item, true);
        }
    }

    private void DeleteOldComplexBrokers()
    {
        string[] previousList = PlayerPrefs.GetString("complexBrokersList").Split(',');
        var dir = Application.persistentDataPath +"/";

        if (complexBrokersList.Count == 0 || previousList.Length == 0)
            return;

        foreach (var item in previousList)
        {
            // Unlike the simple variant, this one first checks that the folder exists before
            // deleting it.
            if (item != string.Empty && !complexBrokersList.Contains(item) && Directory.Exists(dir + item))
                Directory.Delete(dir + item, true);
        }
    }

    /// <summary>
    /// For each listed name, ensures a folder persistentDataPath/name exists and creates a broker
    /// that loads from simpleBrokersUrl/name and caches into that folder.
    /// </summary>
    private void DownloadSimpleBrokers()
    {
        string[] simpleBrokers = RemoteSettings.GetString("Brokers_Simple").Split(',');
        var dir = Application.persistentDataPath +"/";

        foreach (var b in simpleBrokersList)
        {
            Directory.CreateDirectory(dir + b);
            var newBroker = CreateSimpleBroker();
            newBroker.name = "Broker - " + b;
            newBroker.Setup(simpleBrokersUrl +"/"+ b, dir + b);
        }
    }

    /// <summary>
    /// Instantiates the simple prefab as a child of this object and returns its
    /// AdBrokerSimpleRemote component.
    /// </summary>
    private AdBrokerSimpleRemote CreateSimpleBroker()
    {
        var rect = simpleBroker.GetComponent<RectTransform>();
        var broker = Instantiate(simpleBroker, simpleBroker.transform.position, simpleBroker.transform.rotation, transform);
        // Moving it to the first sibling draws it behind later siblings in the UI and lists it
        // first when GetBrokers walks the children.
        broker.transform.SetAsFirstSibling();
        // Copying the prefab's anchoredPosition3D places the instance at the same anchored spot
        // inside this RectTransform.
        broker.GetComponent<RectTransform>().anchoredPosition3D = rect.anchoredPosition3D;
        return broker.GetComponent<AdBrokerSimpleRemote>();
    }

    /// <summary>
    /// Creates one instance of prefab per entry in simpleBrokersList and calls Setup with url/name,
    /// or with a file URL under StreamingAssets when useLocalFiles is set, choosing the simple or
    /// complex subfolder by comparing prefab with simpleBroker.
    /// </summary>
    private void CreateBrokers(int brokersCount, GameObject prefab, string url)
    {
        var rect = prefab.GetComponent<RectTransform>();
        foreach (var b in simpleBrokersList)
        {
            var broker = Instantiate(prefab, prefab.transform.position, prefab.transform.rotation, transform);
            broker.transform.SetAsFirstSibling();
            broker.GetComponent<RectTransform>().anchoredPosition3D = rect.anchoredPosition3D;

            var adBroker = broker.GetComponent<AdBroker>();
            var brokerUrl = url +"/"+ b;
            if (useLocalFiles)
            {
                if (prefab == simpleBroker)
                    brokerUrl = "File:///"+ Application.streamingAssetsPath +"/"+ "TRADING Millionaire Brokers/SimpleBrokers/"+ b;
                else
                    brokerUrl = "File:///"+ Application.streamingAssetsPath +"/"+ "TRADING Millionaire Brokers/ComplexBrokers/"+ b;
            }

            adBroker.Setup(brokerUrl);
        }
    }

    /// <summary>
    /// Only NetworkReachability.NotReachable counts as offline; carrier and local-network
    /// reachability both count as connected.
    /// </summary>
    bool NoInternetConnection()
    {
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            Debug.Log("No internet connection!", this);
            return true;
        }

        return false;
    }
}
