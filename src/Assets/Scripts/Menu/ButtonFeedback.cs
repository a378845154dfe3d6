/*
 * Gives pointer press feedback by scaling a main target and optional secondary targets. Awake
 * records their original scales; a press plays a sound and tweens them to those scales times the
 * pressed factor, and a release tweens them back. Both handlers do nothing when the attached
 * Button is not interactable or there is no target.
 */
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.EventSystems;

public class ButtonFeedback : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler
{
    [Header("Target")]
    public bool overrideTransform;
    [ShowIf("overrideTransform", true)]
    public Transform transformTarget;

    [Header("Tween")]
    public bool overrideScale;
    public bool overrideDuration;
    public bool overrideEase;

    [Header("Secondary Targets")]
    public List<Transform> targets = new List<Transform>();

    [ShowIf("overrideScale", true)]
    public float overridePressedScale = 0.95f;

    /// <summary>
    /// _scales is filled in Awake in the same order as targets, so index i of each list belongs
    /// together.
    /// </summary>
    private Vector3 _scale;
    private List<Vector3> _scales = new List<Vector3>();

    [ShowIf("overrideDuration", true)]
    public float duration = 0.2f;

    [ShowIf("overrideEase", true)]
    public Ease ease = Ease.OutQuad;

    private UnityEngine.UI.Button _button;

    [Header("Sounds")]
    public bool playSounds = true;
    /// <summary>
    /// Pressed factor used when overrideScale is off.
    /// </summary>
    private float _pressedScale = 0.95f;

    void Awake()
    {
        _button = GetComponent<UnityEngine.UI.Button>();

        foreach (var item in targets)
        {
            _scales.Add(item.localScale);
        }

        // Without an override the target is this transform; with an override but no target
        // assigned, IsInteractable returns false, so the handlers do nothing.
        if (!overrideTransform)
        {
            transformTarget = transform;
        }
        else if (transformTarget == null)
        {
            Debug.Log("No Target!", this);
        }

        if (transformTarget)
            _scale = transformTarget.localScale;
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;


        if (playSounds) SoundsManager.Instance.PlaySound(SoundsManager.Instance.menuIn);

        var pressedScale = overrideScale ? overridePressedScale : _pressedScale;

        // The localized "_SIDE" text is parsed as a number and, when a ScaleLocalization is
        // attached, replaces the x scale; e.g. side -1, scale (1,1,1) and factor 0.95 give (-0.95,
        // 0.95, 0.95).
        var side = float.Parse(LocalizationManager.Singleton.GetText("_SIDE"));
        var currentLocalScale = _scale;
        if (GetComponent<ScaleLocalization>() != null)
        {
            currentLocalScale.x = side;
        }

        // Killing running tweens first stops a quick press and release from running two scale
        // tweens on the same transform.
        DOTween.Kill(transformTarget);
        transformTarget.DOScale(currentLocalScale * pressedScale, duration).SetEase(ease).SetUpdate(true);

        for (var i = 0; i < targets.Count; i++)
        {
            DOTween.Kill(targets[i]);
            targets[i].DOScale(_scales[i] * pressedScale, duration).SetEase(ease).SetUpdate(true);
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;

        if (playSounds) SoundsManager.Instance.PlaySound(SoundsManager.Instance.menuOut);

        var side = float.Parse(LocalizationManager.Singleton.GetText("_SIDE"));
        var currentLocalScale = _scale;
        if (GetComponent<ScaleLocalization>() != null)
        {
            currentLocalScale.x = side;
        }

        // Restores the recorded scale with x again taken from "_SIDE", matching the press handler.
        DOTween.Kill(transformTarget);
        transformTarget.DOScale(currentLocalScale, duration).SetEase(ease).SetUpdate(true);

        for (var i = 0; i < targets.Count; i++)
        {
            DOTween.Kill(targets[i]);
            targets[i].DOScale(_scales[i], duration).SetEase(ease).SetUpdate(true);
        }
    }

    /// <summary>
    /// Only runs the interactable check; a click triggers no extra behaviour here.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (!IsInteractable())
            return;
    }

    /// <summary>
    /// A missing Button component counts as interactable; only an existing non-interactable Button
    /// or a missing target blocks feedback.
    /// </summary>
    bool IsInteractable()
    {
        if(_button && !_button.interactable)
        {
            return false;
        }

        if (transformTarget == null)
            return false;

        return true;
    }
}
