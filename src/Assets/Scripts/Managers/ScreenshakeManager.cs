/*
 * Shakes the main camera with the strength and duration of each shake type
 */

using System;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// Each value has a matching Screenshake field of the same name, chosen in Shake.
/// </summary>
public enum ScreenshakeType
{
    winBid,
    loseBid,
    winBidDelayed,
    loseBidDelayed
}

public class ScreenshakeManager : MonoBehaviour
{
    [Serializable]
    public class Screenshake
    {
        public Vector3 strength = new Vector3(0, 0.2f, 0);
        public float duration = 0.3f;
        public float delay;
    }

    private static ScreenshakeManager _instance;
    public static ScreenshakeManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<ScreenshakeManager>();
            }
            return _instance;
        }
    }

    [Header("Shakes")]
    public Screenshake winBid = new Screenshake();
    public Screenshake loseBid = new Screenshake();
    /// <summary>
    /// By default the delayed shakes differ from the others only by their delay, 1 and 0.8 seconds.
    /// </summary>
    public Screenshake winBidDelayed = new Screenshake { delay = 1f };
    public Screenshake loseBidDelayed = new Screenshake { delay = 0.8f };

    public void Shake(ScreenshakeType type)
    {
        // winBid is the fallback, covering its own value and any value the switch does not list.
        Screenshake shake = winBid;
        switch (type)
        {
            case ScreenshakeType.loseBid:
                shake = loseBid;
                break;
            case ScreenshakeType.winBidDelayed:
                shake = winBidDelayed;
                break;
            case ScreenshakeType.loseBidDelayed:
                shake = loseBidDelayed;
                break;
        }

        // Punches the main camera's local position toward strength and back over duration seconds
        // with vibrato 10 and elasticity 1, after delay seconds; a camera tagged MainCamera must
        // exist.
        Camera.main.transform.DOPunchPosition(shake.strength, shake.duration, 10, 1, false).SetDelay(shake.delay);
    }
}
