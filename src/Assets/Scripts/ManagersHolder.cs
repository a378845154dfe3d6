using UnityEngine;

public class ManagersHolder : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        // Survives scene loads with its children; only works on root objects.
        DontDestroyOnLoad(gameObject);
    }
}
