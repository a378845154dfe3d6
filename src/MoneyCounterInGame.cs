/*
 * A money counter that also animates on each change: a scale punch when money rises, a sideways
 * position punch when it falls, and no movement when the value is unchanged.
 */
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MoneyCounterInGame : MoneyCounter
{
    [Header("Bid Bars")] 
    public Color winBarColor;
    public Color lossBarColor;

    [Header("Forces")] 
    public float bounceScaleForce = .5f;
    public float bounceXForce = .5f;

    protected override void Start()
    {
        text = GetComponent<Text>();
        _previousValue = GameManager.Instance.Money.Value;
        GameManager.Instance.Money.Subscribe(MoneyChange).AddTo(this);
    }

    protected override void MoneyChange(float x)
    {
        text.text = x.ToString(GameManager.Instance.GameMoneyFormat, GameManager.Instance.GameCultureInfo);
        // Completes any running punch first, so the transform is back at rest before a new punch
        // starts and offsets do not accumulate.
        transform.DOComplete();
        
        // Money earned / lost
        if (_previousValue < x)
        {
            // Forced to one so the punch scales from the rest size.
            transform.localScale = Vector3.one;
            transform.DOPunchScale(Vector3.one * bounceScaleForce, .5f);
        }
        else if(_previousValue > x)
        {
            // A 0.3 s shake to the right with 10 vibrations and elasticity 1.
            transform.DOPunchPosition(Vector3.right * bounceXForce, .3f, 10, 1, false);
        }
        
        _previousValue = x;
    }
}
