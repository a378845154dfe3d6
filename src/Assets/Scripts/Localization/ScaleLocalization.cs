/*
 * Mirrors its transform for the right-to-left languages
 */

using UnityEngine;

public class ScaleLocalization : MonoBehaviour
{
    private void OnEnable()
    {
        LocalizationManager.Singleton.OnLangChange += UpdateScale;
        UpdateScale();
    }

    private void OnDisable()
    {
        LocalizationManager localization = LocalizationManager.Singleton;
        if (localization != null)
        {
            localization.OnLangChange -= UpdateScale;
        }
    }

    private void UpdateScale()
    {
        Vector3 scale = transform.localScale;
        // The _SIDE cell must parse as a float in the current culture, such as 1, or -1 to mirror;
        // an empty result, as for a missing key, makes float.Parse throw.
        scale.x = float.Parse(LocalizationManager.Singleton.GetText("_SIDE"));
        transform.localScale = scale;
    }
}
