/*
 * Reads the touches and keys each frame
 * Sends the swipes longer than the threshold and the back key
 */

using System;
using UniRx;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private static InputManager _instance;
    public static InputManager Instance
    {
        get
        {
            if (_instance == null)
            {
                _instance = FindObjectOfType<InputManager>();
            }
            return _instance;
        }
    }

    [Header("Swipe")]
    public float swipeThreshold = 50f;

    private Subject<Vector2> _swapSubject = new Subject<Vector2>();
    private Subject<Unit> _backSubject = new Subject<Unit>();
    private Vector3 _touchStart;
    private bool _isTouching;

    public IObservable<Vector2> OnSwapObservable => _swapSubject;
    public IObservable<Unit> OnBackObservable => _backSubject;

    private void Update()
    {
        // Mouse button 0 also reports the first touch while Unity simulates the mouse from
        // touches, which it does by default.
        if (Input.GetMouseButtonDown(0))
        {
            _touchStart = Input.mousePosition;
            _isTouching = true;
        }

        // A release counts only after a press seen here, so a release without one is ignored.
        if (_isTouching && Input.GetMouseButtonUp(0))
        {
            _isTouching = false;
            // Screen pixels, z dropped: press (100,200) and release (160,200) give (60,0), length
            // 60, emitted with the default threshold 50; a 40-pixel drag is not.
            Vector2 swipe = Input.mousePosition - _touchStart;
            if (swipe.magnitude > swipeThreshold)
            {
                _swapSubject.OnNext(swipe);
            }
        }

        if (Input.GetKeyDown(KeyCode.Escape))
        {
            // On Android the back button arrives as Escape.
            _backSubject.OnNext(Unit.Default);
        }
    }
}
