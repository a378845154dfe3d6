/*
 * Plays the game's sounds once on its AudioSource
 */

using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class SoundsManager : MonoBehaviour
{
    private static SoundsManager _instance;
    public static SoundsManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<SoundsManager>();
            }
            return _instance;
        }
    }

    [Header("Bid")]
    public AudioClip swipe;
    public AudioClip swiping;
    public AudioClip goodBid;
    public AudioClip badBid;

    [Header("Menu")]
    public AudioClip menuIn;
    public AudioClip menuOut;

    private AudioSource _audioSource;

    public void PlaySound(AudioClip clip)
    {
        if (_audioSource == null)
        {
            // Fetched on first play; RequireComponent keeps an AudioSource on this object.
            _audioSource = GetComponent<AudioSource>();
        }
        // PlayOneShot lets clips overlap instead of replacing the one playing, using this source's
        // volume and settings.
        _audioSource.PlayOneShot(clip);
    }
}
