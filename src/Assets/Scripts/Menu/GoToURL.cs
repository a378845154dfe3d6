/*
 * Opens URL through Application.OpenURL whenever Visit is called.
 */
using UnityEngine;

public class GoToURL : MonoBehaviour
{
    public string URL;

    public void Visit()
    {
        Application.OpenURL(URL);
    }
}
