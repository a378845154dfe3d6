/*
 * Shows rewarded-ad buttons and plays an animated money popup when a reward is granted. Button
 * visibility is rechecked at Start and each time the main menu starts loading. The reset button
 * appears only while money is negative. The daily reward button appears only while money is
 * positive and the stored reward day is not today. AdsReward chooses the reset or the earn branch
 * and builds a deferred money change. The FeedbackText coroutine animates the amount and then runs
 * that change, so the balance updates after the popup disappears.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using DG.Tweening;
using UnityEngine.UI;
using Sirenix.OdinInspector;

public class AdsManager : MonoBehaviour
{   
    [Header("Ads Buttons")]
    public bool adButtonsEnabled;
    public GameObject rewardButton;
    public GameObject resetButton;

    [Header("Feedback")]
    public Text FeedBackText;
    public RectTransform FeedBackTargetUp;
    public Ease feedbackUpEase;
    private RectTransform _feedbackTrn;
    private Vector3 _feedbackTextInitialPos;

    [Header("Rewards")]
    public List<int> LifeLevelsReward = new List<int>();
    public float fadeDuration = .2f;
    public float feedbackScaleSpawnDuration = .6f;
    public float feedbackUpDuration = .4f;
    public static AdsManager Instance { get; private set; }

    /// <summary>
    /// A second instance destroys its own GameObject and stops. The text's starting anchored
    /// position is cached so that every popup starts from the same spot.
    /// </summary>
    private void Awake() {
        if (Instance) {
            Destroy(gameObject);
            return;
        }
        Instance = this;
        _feedbackTrn = FeedBackText.transform as RectTransform;
        _feedbackTextInitialPos = _feedbackTrn.anchoredPosition;
        FeedBackText.gameObject.SetActive(false);
    }

    private void Start() {
        GameManager.Instance.menu.OnMainMenuStartLoading += CheckResetAd;
        GameManager.Instance.menu.OnMainMenuStartLoading += CheckRewardAd;
        CheckRewardAd();
        CheckResetAd();
    }

    private void CheckRewardAd() {
        if (!adButtonsEnabled) return;
        // The day is stored as whole days since DateTime.MinValue. A missing key or a different
        // number means no reward has been claimed today.
        if (!PlayerPrefs.HasKey("RewardAdDay") || PlayerPrefs.GetInt("RewardAdDay") != (System.DateTime.Today - System.DateTime.MinValue).Days)
            rewardButton.SetActive(GameManager.Instance.Money.Value > 0);
        else
            rewardButton.SetActive(false);
    }

    private void CheckResetAd() {
        if (!adButtonsEnabled) return;
        resetButton.SetActive(GameManager.Instance.Money.Value < 0);
    }


    public void AdsReward(){
        System.Action action = null;
        float value = 0;
        if (GameManager.Instance.Money.Value < 0){
            Analytics.CustomEvent("ResetMoneyReward");
            // The cast applies to thresholdMoney before the halving. For example, with money -200
            // and a threshold of 1000, the target is 500 and the shown value is |-200 - 500| =
            // 700.
            value = Mathf.Abs(GameManager.Instance.Money.Value - (int)GameManager.Instance.LifeLevels[1].thresholdMoney*.5f);
            // The money change is wrapped in an action so it runs only after the popup animation
            // finishes.
            action = () => {
                GameManager.Instance.Money.Value = (int)GameManager.Instance.LifeLevels[1].thresholdMoney*.5f;
                GameManager.Instance.menu.OnMainMenuLoadedVoid();
            };
            resetButton.SetActive(false);
        } else {
            Analytics.CustomEvent("EarnMoneyReward");
            value = LifeLevelsReward[GameManager.Instance.CurrentLifeLevel];
            action = () => {
                GameManager.Instance.Money.Value += LifeLevelsReward[GameManager.Instance.CurrentLifeLevel];
                GameManager.Instance.menu.OnMainMenuLoadedVoid();
            };
            rewardButton.SetActive(false);
            // Saving today's day number keeps CheckRewardAd from showing the reward button again
            // until the date changes.
            PlayerPrefs.SetInt("RewardAdDay", (System.DateTime.Today - System.DateTime.MinValue).Days);
        }
        StartCoroutine(FeedbackText(value, action));
    }

    /// <summary>
    /// Positive amounts get a "+" prefix. Zero and negative amounts use the plain format.
    /// </summary>
    IEnumerator FeedbackText(float value, System.Action action){
        Tween tween = null;
        if (value > 0)
            FeedBackText.text = "+"+value.ToString(GameManager.Instance.GameMoneyFormat,GameManager.Instance.GameCultureInfo);
        else
            FeedBackText.text = value.ToString(GameManager.Instance.GameMoneyFormat,GameManager.Instance.GameCultureInfo);
        _feedbackTrn.anchoredPosition = _feedbackTextInitialPos;
        FeedBackText.gameObject.SetActive(true);
        // While the text rises 50 units from its reset position, it fades in from zero alpha and
        // grows from 0.7 scale with an OutBack overshoot of 1.8. The coroutine waits only on the
        // scale tween.
        _feedbackTrn.DOAnchorPosY(50f, feedbackScaleSpawnDuration * .5f).SetRelative();
        FeedBackText.DOFade(0, fadeDuration).From();
        tween = _feedbackTrn.DOScale(.7f, feedbackScaleSpawnDuration)
        .From()
        .SetEase(Ease.OutBack,1.8f);
        yield return tween.WaitForCompletion();
        tween = _feedbackTrn.DOAnchorPos(FeedBackTargetUp.anchoredPosition, feedbackUpDuration).SetEase(feedbackUpEase);
        yield return tween.WaitForCompletion();
        // The text is hidden before the action runs, so the menu refresh in the action sees no
        // popup.
        FeedBackText.gameObject.SetActive(false);
        action();
    }

    /// <summary>
    /// Odin draws this as an inspector button. It plays a +50 popup followed by the same money
    /// change as the reset branch.
    /// </summary>
    [ButtonGroup]
    void Test(){
        System.Action action = null;
        action = () => {
            GameManager.Instance.Money.Value = (int)GameManager.Instance.LifeLevels[1].thresholdMoney*.5f;
            GameManager.Instance.menu.OnMainMenuLoadedVoid();
        };
        StartCoroutine(FeedbackText(50f, action));
    }
}
