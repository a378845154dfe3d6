/*
 * Animates a hand that repeatedly demonstrates a vertical swipe. In each cycle it pops in,
 * presses, slides between the two Y values in swipePositions, releases and shrinks out, then
 * restarts while still active. SwipeUp and SwipeDown restart the loop in a chosen direction, and
 * StopSwipe shrinks the hand out and deactivates it. The hand starts hidden.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;

public class SwipeHand : MonoBehaviour
{
    /// <summary>
    /// X of swipePositions is the anchored Y where an upward swipe starts and a downward one ends;
    /// Y of swipePositions is the opposite end.
    /// </summary>
    [Header("Swipe")] 
    public Vector2 swipePositions;
    RectTransform _rect;
    /// <summary>
    /// Scale of the raised hand; scale 1 is the pressed state held during the slide.
    /// </summary>
    public float unholdScale = 1.2f;

    [Header("Durations")]
    public float swipeDuration = 1f;
    public float spawnDuration = 0.2f;
    public float otherDuration = 0.5f;

    private void Start()
    {
        _rect = GetComponent<RectTransform>();
        // StopSwipe kills any tweens and schedules a shrink, while the deactivation hides the hand
        // immediately.
        StopSwipe();
        gameObject.SetActive(false);
    }
    
    [ButtonGroup]
    public void SwipeUp()
    {
        // Resets scale and activates before starting, because the coroutine ends at once on an
        // inactive object.
        StopAllCoroutines();
        _rect.localScale = Vector3.zero;
        _rect.gameObject.SetActive(true);
        StartCoroutine(Swipe(true));
    }
    
    [ButtonGroup]
    public void SwipeDown()
    {
        StopAllCoroutines();
        _rect.localScale = Vector3.zero;
        _rect.gameObject.SetActive(true);
        StartCoroutine(Swipe(false));
    }

    public void StopSwipe()
    {
        StopAllCoroutines();
        _rect.DOKill();
        _rect.DOScale(Vector3.zero, spawnDuration).OnComplete(() => _rect.gameObject.SetActive(false));
    }

    /// <summary>
    /// With default durations, one cycle takes 0.2 + 0.5 + 0.5 + 1 + 0.5 + 0.5 + 0.2 = 3.4 seconds.
    /// Each cycle ends by starting a new coroutine.
    /// </summary>
    IEnumerator Swipe(bool up)
    {
        if (!_rect.gameObject.activeSelf)
        {
            yield break;
        }

        float startPosition = up ? swipePositions.x : swipePositions.y;
        float endPosition = up ? swipePositions.y : swipePositions.x;
        
        _rect.anchoredPosition = new Vector2(_rect.anchoredPosition.x, startPosition);
        // Kills tweens from a previous cycle or from StopSwipe so they do not fight this one.
        _rect.DOKill();
        var tween = _rect.DOScale(Vector3.one * unholdScale, spawnDuration);
        yield return tween.WaitForCompletion();
        yield return new WaitForSeconds(otherDuration);

        tween = _rect.DOScale(Vector3.one, otherDuration);
        yield return tween.WaitForCompletion();
        
        tween = _rect.DOAnchorPosY(endPosition, swipeDuration);
        yield return tween.WaitForCompletion();
        
        tween = _rect.DOScale(Vector3.one * unholdScale, otherDuration);
        yield return tween.WaitForCompletion();

        yield return new WaitForSeconds(otherDuration);
        
        tween = _rect.DOScale(Vector3.zero, spawnDuration);
        yield return tween.WaitForCompletion();

        // Restarts only while the hand is still active.
        if (_rect.gameObject.activeSelf)
        {
            StartCoroutine(Swipe(up));
        }
    }
}
