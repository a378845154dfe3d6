/*
 * Shows GameManager's Money in a Text, rewriting it with the game's money format and culture on
 * each change, and records the last value in _previousValue for subclasses.
 */
using DG.Tweening;
using Sirenix.OdinInspector;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class MoneyCounter : MonoBehaviour
{
    protected Text text;
    protected float _previousValue;

    protected virtual void Start()
    {
        text = GetComponent<Text>();
        _previousValue = GameManager.Instance.Money.Value;
        GameManager.Instance.Money.Subscribe(MoneyChange).AddTo(this);
    }

    protected virtual void MoneyChange(float x)
    {
        text.text = x.ToString(GameManager.Instance.GameMoneyFormat, GameManager.Instance.GameCultureInfo);
        _previousValue = x;
    }
}
