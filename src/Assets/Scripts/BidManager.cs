/*
 * Runs the swipe-to-bid round against the live curve from a DataPlayer. A vertical swipe records
 * the curve's current y and the swipe direction, shows a bid bar and a timer bar, and starts a
 * timer of the level's bid time. When the timer fires, BidVerification compares the recorded y
 * with the latest one, scores the bid, and plays sounds, screen shakes and bar, circle and
 * endpoint effects. OnBidEnd is raised and _isBiding cleared right away, but money and analytics
 * are only applied once the floating feedback text finishes its animation, so a new bid may start
 * while the previous result is still animating.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UniRx;
using UnityEngine.Analytics;

public class BidManager : MonoBehaviour
{
    [Header("Data")]
    public DataPlayer CurveData;

    [Header("Common Tween Values")]
    public float fadeDuration = 0.2f;

    [Header("Transforms")]
    public Transform BidBar;
    public Transform TimerBar;
    public Transform Drawer;
    public Transform EndPoint;
    public Text FeedBackText;
    public RectTransform FeedBackTargetUp;
    public RectTransform FeedBackTargetDown;

    [Header("Start Bidbar Feedback")]
    public float bidBarXScaleDuration = 0.4f;
    public float timerBarYScaleDuration = 0.5f;

    [Header("End Bidbar Feedback")]
    public float lastBidbarDelay = .5f;
    public float barEndScaleDuration = 1f;
    public float barEndYScale = 400f;

    [Header("Feedback")]
    public bool changeColor = true;
    public float feedbackScaleSpawnDuration = 0.6f;
    public float feedbackUpDuration = 0.4f;
    public float feedbackDownDuration = 0.4f;
    public Ease feedbackUpEase;
    public Ease feedbackDownEase;

    [Header("EndPoint Feedback")]
    public bool endPointFeedback = true;
    public Transform endPoint;
    public Vector3 endPointScaleForce;
    public float endPointDuration;

    [Header("Circle Feedback")]
    public bool circleFeedback = true;
    public SpriteRenderer circleFeedbackSprite;
    public float circleFeedbackScale;
    public float circleFeedbackDuration;
    public float winCircleFeedbackDelay = 1.0f;
    public float loseCircleFeedbackDelay = 0.8f;

    public event Action<bool> OnBidEnd;
    public event Action OnBidStart;
    public event Action<float> OnBiding;

    /// <summary>
    /// Direction of the running bid: Mathf.Sign gives +1 for an upward swipe and -1 for a downward
    /// one, and a zero y also gives +1.
    /// </summary>
    private int _bid;
    private float _bidTime;
    /// <summary>
    /// Multipliers from the level that turn the curve difference into money on a win (_winRef) or a
    /// loss (_lossRef).
    /// </summary>
    private float _winRef;
    private float _lossRef;

    /// <summary>
    /// Latest curve y, updated on every DataPlayer point; _bidValue holds the value it had when the
    /// bid started.
    /// </summary>
    private float _realtimeValue;
    private float _bidValue;
    /// <summary>
    /// Set in OnBid and cleared in BidEnd; the swipe filter in Start ignores swipes while it is
    /// true.
    /// </summary>
    private bool _isBiding;

    private Transform _cameraTrn;
    private SpriteRenderer _down;
    private SpriteRenderer _up;
    private RectTransform _feedbackTrn;

    private Color _initialFeedbackTextColor;
    private Vector3 _timerBarScale;
    private Vector3 _feedbackTextInitialPos;
    /// <summary>
    /// Y scale the bar halves start with, restored on each bid after BidbarEndFeedback stretched
    /// them to barEndYScale.
    /// </summary>
    private float _barInitialYScale;

    private Drawer _drawer;
    
    private void Awake() {
        LevelData lvl = GameManager.Instance.ActiveLevel;
        // Without an active level there is nothing to read, so the object removes itself before
        // any field is set.
        if (lvl == null) {
            Destroy(gameObject);
            return;
        }
        _drawer = FindObjectOfType<Drawer>();
        _bidTime = lvl.BidTime;
        _winRef = lvl.WinRef;
        _lossRef = lvl.LoosRef;
        _cameraTrn = Camera.main.transform;
        _initialFeedbackTextColor = FeedBackText.color;
        _timerBarScale = TimerBar.localScale;
        // The bid bar is expected to have the falling half as child 0 and the rising half as child
        // 1.
        _down = BidBar.GetChild(0).GetComponent<SpriteRenderer>();
        _up = BidBar.GetChild(1).GetComponent<SpriteRenderer>();
        _feedbackTrn = FeedBackText.transform as RectTransform;
        _barInitialYScale = _down.transform.localScale.y;
        _feedbackTextInitialPos = _feedbackTrn.anchoredPosition;
        FeedBackText.gameObject.SetActive(false);
        circleFeedbackSprite.gameObject.SetActive(false);
        _down.gameObject.SetActive(true);
        _up.gameObject.SetActive(true);
        // Both halves start fully transparent and are only faded in when a bid begins.
        _down.DOFade(0, 0);
        _up.DOFade(0, 0);
    }

    void Start () {
        // Only swipes whose direction is more vertical than horizontal and that arrive when no bid
        // is running start a bid; just the y component is passed on, and its sign sets the
        // direction.
        InputManager.Instance.OnSwapObservable
        .Where(x => (Mathf.Abs(x.normalized.y) > Mathf.Abs(x.normalized.x)) && !_isBiding)
        .Select(x => x.y)
        .Subscribe(OnBid)
        .AddTo(this);

        CurveData.OnNewPoint += x => _realtimeValue = x.y;
	}

    /// <summary>
    /// Begins a bid: freezes the curve value, starts the visuals and subscribes every end-of-bid
    /// step to a timer of _bidTime seconds.
    /// </summary>
    private void OnBid(float bid) {
        _bidValue = _realtimeValue;
        _bid = (int)Mathf.Sign(bid);
        _isBiding = true;
        // Leftover tweens from the previous bid's effects are stopped first so they do not fight
        // the new ones.
        StopAllFeedbacks();
        OnBiding?.Invoke(_bid);
        // The timer ticks on the thread pool and is moved back to the main thread, since Unity
        // objects are touched in its handlers.
        IObservable<long> tmr = Observable.Timer(TimeSpan.FromSeconds(_bidTime), Scheduler.ThreadPool)
        .ObserveOnMainThread();

        _down.transform.localScale = new Vector3(_down.transform.localScale.x, _barInitialYScale, _down.transform.localScale.z);
        _up.transform.localScale = new Vector3(_up.transform.localScale.x, _barInitialYScale, _up.transform.localScale.z);
        
        // Passing true completes any running fade so the new fade-in starts from the final state.
        _down.DOKill(true);
        _up.DOKill(true);

        _down.DOFade(1, fadeDuration);
        _up.DOFade(1, fadeDuration);

        SoundsManager.Instance.PlaySound(SoundsManager.Instance.swipe);
        SoundsManager.Instance.PlaySound(SoundsManager.Instance.swiping);

        // The bar sits at the frozen curve value mapped into the drawer's space; with the drawer
        // at y 1, y scale 2 and a bid value of 1.5 it lands at y 4.
        BidBar.position = new Vector3(0, Drawer.position.y + _bidValue * Drawer.localScale.y, 0);
        // The bar starts with no width and a tiny height whose sign follows the bid, so a negative
        // scale makes it grow downward.
        BidBar.localScale = new Vector3(0, _bid * 0.01f, 1);
        BidBar.DOScaleX(1, bidBarXScaleDuration).SetEase(Ease.OutQuad);
        // Height grows only after the width tween and ends 0.1 s before the timer, reaching full
        // height up or down.
        BidBar.DOScaleY(1 * _bid, _bidTime - 0.1f).SetEase(Ease.InQuad).SetDelay(bidBarXScaleDuration);

        TimerBar.localScale = new Vector3(_timerBarScale.x, 0, _timerBarScale.z);
        TimerBar.gameObject.SetActive(true);
        TimerBar.DOScaleY(_timerBarScale.y, timerBarYScaleDuration);
        // The timer bar is placed _bidTime * Speed drawer units to the right and at z 1; for
        // example a 3 s bid, speed 2 and drawer x scale 0.5 give x 3.
        TimerBar.position = Vector3.right * _bidTime * CurveData.Speed * Drawer.localScale.x + Vector3.forward;
        tmr.Subscribe(_ =>  { 
            TimerBar.DOScaleX(0, fadeDuration).OnComplete(
                () => {
                    // Hides the bar only if the shrink really ended at zero width.
                    if (TimerBar.localScale.x == 0) {
                        TimerBar.gameObject.SetActive(false);
                    }
                }
            );
        })
            .AddTo(this);
        

        // Until the timer fires the timer bar follows the camera vertically, keeping its x fixed.
        Observable.EveryUpdate().TakeUntil(tmr).Subscribe(x => {
            Vector3 vec = TimerBar.position;
            vec.y = _cameraTrn.position.y;
            TimerBar.position = vec;
        })
        .AddTo(this);
        tmr.Subscribe(x =>  BidVerification() )
            .AddTo(this);
        
        // Re-placed in LateUpdate so the bar keeps matching the frozen value even as the drawer
        // moves during the frame.
        Observable.EveryLateUpdate().TakeUntil(tmr).Subscribe(x => {
            BidBar.position = new Vector3(0, Drawer.position.y + _bidValue * Drawer.localScale.y, 0);
        }, () => {})
        .AddTo(this);
        OnBidStart?.Invoke();
    }

    /// <summary>
    /// Settles the bid once the timer fires: decides win or loss, computes the money change and
    /// triggers every end effect.
    /// </summary>
    private void BidVerification() {
        // Completing the tweens snaps fades and scales to their targets before the end effects
        // start new ones.
        _down.DOKill(true);
        _up.DOKill(true);
        _up.transform.DOKill(true);
        _down.transform.DOKill(true);

        // An up bid wins if the curve rose and a down bid wins if it fell; an unchanged value is a
        // loss either way.
        bool winBiding = _bid > 0 ? (_bidValue < _realtimeValue) : (_bidValue > _realtimeValue);
        float value = 0;
        // For example, a bid value of 2 and a current value of 2.5 give a difference of 0.5; with
        // a win multiplier of 10 an up bid earns 5, and a down bid with a loss multiplier of 4
        // costs -2.
        float diffValue = Mathf.Abs(_bidValue - _realtimeValue);

        if (winBiding) {
            value = diffValue * _winRef;
        } else {
            value = -diffValue * _lossRef;
        }

        if (winBiding) {
            SoundsManager.Instance.PlaySound(SoundsManager.Instance.goodBid);
        } else {
            SoundsManager.Instance.PlaySound(SoundsManager.Instance.badBid);
        }

        ScreenshakeManager.Instance.Shake(winBiding ? ScreenshakeType.winBid : ScreenshakeType.loseBid);
        ScreenshakeManager.Instance.Shake(winBiding ? ScreenshakeType.winBidDelayed : ScreenshakeType.loseBidDelayed);

        CircleFeedback(winBiding);
        BidbarEndFeedback(value, winBiding);
        EndpointFeedback();
        // The bid is closed here, before the text animation, so OnBidEnd subscribers see the
        // result immediately.
        BidEnd(winBiding);
        // Money is passed as a callback so it changes only when the text reaches its target.
        StartCoroutine(FeedbackText(value, winBiding, () => MoneyChange(value)));
    }

    /// <summary>
    /// Applies the bid result to the player's money, the level total and the bid count, then sends
    /// analytics events.
    /// </summary>
    private void MoneyChange(float value) {
        GameManager.Instance.Money.Value += value;
        GameManager.Instance.LevelMoneyAmount += value;
        GameManager.Instance.BidCount++;

		// Without an active level there is no name to report, so only the analytics part is
		// skipped.
		if (GameManager.Instance.ActiveLevel == null) {
			return;
		}

		string title = "Bid";
		Dictionary<string, object> param = new Dictionary<string, object>();
		param.Add("Level", GameManager.Instance.ActiveLevel.name);
		// A win with zero difference gives a value of 0 and is reported as not good.
		param.Add("GoodBid", value > 0);
		param.Add("Value", value);
		param.Add("InPattern", _drawer.isInPattern);
		Analytics.CustomEvent(title, param);

		// A second, smaller event is sent only for bids made while the drawer reports being in a
		// pattern.
		if (_drawer.isInPattern) {
			string title2 = "BidInPattern";
			param = new Dictionary<string, object>();
			param.Add("Level", GameManager.Instance.ActiveLevel.name);
			param.Add("GoodBid", value > 0);
			param.Add("Value", value);
            Analytics.CustomEvent(title2, param);
		}
    }
    

    /// <summary>
    /// Leaves only the half matching the result visible, fades it out after lastBidbarDelay, and
    /// stretches both halves tall once the first fade is done.
    /// </summary>
    private void BidbarEndFeedback(float value, bool winBiding) {
        if (winBiding) {
            _down.DOFade(0, fadeDuration);
            _up.DOFade(1, fadeDuration);
            _up.DOFade(0, fadeDuration).SetDelay(lastBidbarDelay);
        } else {
            _down.DOFade(1, fadeDuration);
            _up.DOFade(0, fadeDuration);
            _down.DOFade(0, fadeDuration).SetDelay(lastBidbarDelay);
        }
        _up.transform.DOScaleY(barEndYScale, barEndScaleDuration).SetDelay(fadeDuration);
        _down.transform.DOScaleY(barEndYScale, barEndScaleDuration).SetDelay(fadeDuration);
    }

    /// <summary>
    /// Shows the signed money amount, pops it in, then moves it to the up or down target before
    /// running the action.
    /// </summary>
    private IEnumerator FeedbackText(float value, bool winBiding, Action action) {
        Tween tween = null;

        // Only positive values get a "+" prefix; zero and negative values are shown as the format
        // renders them.
        if (value > 0) {
            FeedBackText.text = "+" + value.ToString(GameManager.Instance.GameMoneyFormat, GameManager.Instance.GameCultureInfo);
        } else {
            FeedBackText.text = value.ToString(GameManager.Instance.GameMoneyFormat, GameManager.Instance.GameCultureInfo);
        }

        //Reset
        _feedbackTrn.anchoredPosition = _feedbackTextInitialPos;
        // Position and colour are reset because the previous run left the text at a target with a
        // changed colour.
        FeedBackText.color = _initialFeedbackTextColor;
        FeedBackText.gameObject.SetActive(true);

        _feedbackTrn.DOAnchorPosY(50, feedbackScaleSpawnDuration * 0.5f).SetRelative();
        // From() makes these tweens run from the given value to the current one, so the text fades
        // in and scales up from 0.7, overshooting with OutBack.
        FeedBackText.DOFade(0, fadeDuration).From();
        tween = _feedbackTrn.DOScale(0.7f, feedbackScaleSpawnDuration).From().SetEase(Ease.OutBack, 1.8f);
        yield return tween.WaitForCompletion();

        if (winBiding) {
            if (changeColor) {
                // The bar half's colour is used with alpha forced to 1, since the half itself may
                // be faded out at this point.
                FeedBackText.DOColor(new Color(_up.color.r, _up.color.g, _up.color.b, 1), feedbackUpDuration * 0.5f);
            }
            tween = _feedbackTrn.DOAnchorPos(FeedBackTargetUp.anchoredPosition, feedbackUpDuration).SetEase(feedbackUpEase);
        } else {
            if (changeColor) {
                FeedBackText.DOColor(new Color(_down.color.r, _down.color.g, _down.color.b, 1), feedbackUpDuration * 0.5f);
            }
            tween = _feedbackTrn.DOAnchorPos(FeedBackTargetDown.anchoredPosition, feedbackDownDuration).SetEase(feedbackDownEase);
        }
        
        yield return tween.WaitForCompletion();
        FeedBackText.gameObject.SetActive(false);
        // Runs only after the move tween completes, which is when MoneyChange is applied.
        action();
    }

    /// <summary>
    /// Grows a circle at the camera's height after a delay, then fades and hides it.
    /// </summary>
    private void CircleFeedback(bool winBiding) {
        //CircleFeedback
        if (!circleFeedback || !winBiding) {
           // Returns when the effect is off or the bid was lost.
           return;
        }
        circleFeedbackSprite.transform.position = new Vector3(circleFeedbackSprite.transform.position.x, _cameraTrn.position.y, circleFeedbackSprite.transform.position.z);
        // Starting from zero scale makes the circle appear to grow in once its delayed tween
        // begins.
        circleFeedbackSprite.transform.localScale = Vector3.zero;
        circleFeedbackSprite.gameObject.SetActive(true);
        circleFeedbackSprite.color = winBiding ? _up.color : _down.color;
        float delay = winBiding ? winCircleFeedbackDelay : loseCircleFeedbackDelay;
        circleFeedbackSprite.transform
                .DOScale(circleFeedbackScale, circleFeedbackDuration)
                .SetDelay(delay)
                .OnComplete(() => circleFeedbackSprite.DOFade(0, fadeDuration).OnComplete(() => circleFeedbackSprite.gameObject.SetActive(false)));
    }

    /// <summary>
    /// Gives the endpoint a punch scale when enabled.
    /// </summary>
    private void EndpointFeedback() {
        //Endpoint feedback
        if (!endPointFeedback) {
            return;
        }
        // Uses 10 vibrations and an elasticity of 1.
        endPoint.DOPunchScale(endPointScaleForce, endPointDuration, 10, 1);		
    }

    /// <summary>
    /// Cancels effects from the previous bid before a new one starts.
    /// </summary>
    private void StopAllFeedbacks() {
        // The punch is completed rather than killed, so the endpoint goes back to its resting
        // scale.
        endPoint.DOComplete();
        TimerBar.DOKill();
        _down.DOKill();
        _up.DOKill();
        BidBar.DOKill();
        circleFeedbackSprite.DOKill();
        // The circle is faded out quickly and hidden instead of being left at whatever alpha it
        // had.
        circleFeedbackSprite.DOFade(0, 0.1f).OnComplete(() => circleFeedbackSprite.gameObject.SetActive(false));
    }

    /// <summary>
    /// Notifies listeners of the result, then clears the flag so the next swipe can start a bid.
    /// </summary>
    private void BidEnd(bool test) {
        OnBidEnd?.Invoke(test);
        _isBiding = false;
    }
}
