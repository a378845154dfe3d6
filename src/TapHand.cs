/*
 * Animates a hand that taps repeatedly. Tap pops it in from zero scale if it is hidden, then loops
 * a shrink and regrow, with tapDelay between taps, until StopTap shrinks it out and deactivates
 * it. Its x scale comes from a number stored as localized text under "_SIDE", so a negative value
 * shows the hand mirrored.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class TapHand : MonoBehaviour
{
    RectTransform _rect;
    
    /// <summary>
    /// Fraction of the resting scale reached at the bottom of a tap; 0.8 shrinks the hand to 80%.
    /// </summary>
    [Header("Tap")] 
    public float tapScaleFactor = 0.8f;
    public float tapDelay = 0.5f;
    
    [Header("Durations")]
    public float tapDuration = 0.5f;
    public float tapDuration2 = 1f;
    public float spawnDuration = 0.2f;
    
    private void Start()
    {
        _rect = GetComponent<RectTransform>();
        StopTap();
        gameObject.SetActive(false);
    }
    
    public void StopTap()
    {
        StopAllCoroutines();
        _rect.DOKill();
        _rect.DOScale(Vector3.zero, spawnDuration).OnComplete(() => _rect.gameObject.SetActive(false));
    }
    
    [ButtonGroup]
    public void Tap()
    {
        // Stops any pending Delay and tweens, so a repeated Tap restarts the cycle instead of
        // adding a second one.
        StopAllCoroutines();
        _rect.DOKill();
        if (!gameObject.activeSelf)
        {
            _rect.localScale = Vector3.zero;
            _rect.gameObject.SetActive(true);

            // float.Parse uses the current culture and throws if the text is not a number.
            float side = float.Parse(LocalizationManager.Singleton.GetText("_SIDE"));
        
        
            Vector3 s = Vector3.one;
            s.x = side;

            _rect.DOScale(s, spawnDuration).OnComplete(TapAnimation);
        
        }
        else
        {
            TapAnimation();
        }

    }

    /// <summary>
    /// One tap shrinks to tapScaleFactor of the resting scale over tapDuration, regrows over
    /// tapDuration2, then waits tapDelay and repeats; the defaults give 0.5 + 1 + 0.5 = 2 seconds
    /// per tap. The side is reread on every tap.
    /// </summary>
    void TapAnimation()
    {
        _rect.DOKill();
        
        float side = float.Parse(LocalizationManager.Singleton.GetText("_SIDE"));
        
        
        Vector3 scale = Vector3.one;
        scale.x = side;

        // Multiplying the whole vector keeps the sign on x while shrinking.
        _rect.DOScale(scale * tapScaleFactor, tapDuration).OnComplete(()=> _rect.DOScale(scale, tapDuration2).OnComplete(() =>
        {
            // Delay starts only while the object is active, because a coroutine cannot start on an
            // inactive object.
            if(gameObject.activeSelf)
            {
                StartCoroutine(Delay());
            }
        })); 
    }

    IEnumerator Delay()
    {
        yield return new WaitForSeconds(tapDelay);
        TapAnimation();
    }
}
