/*
 * Draws the player's curve in a LineRenderer from points pushed by CurveData.OnNewPoint, and keeps
 * the object scrolled along x so the newest point stays in place. OnNext appends each point,
 * tweens it into position and trims old vertices. Update then shifts the transform and feeds the
 * same offset to the line and background shaders through their _Position property. SetEvents
 * decides whether DrawPattern runs on every pattern start or only around bids. After a short
 * delay, DrawPattern tweens the line's _Pattern vector and calls EndPointFeedback and
 * PatternNameFeedback to animate the end-point markers and the name label.
 */
using System;
using System.Linq;
using DG.Tweening;
using UniRx;
using UnityEngine;
using UnityEngine.UI;

public class Drawer : MonoBehaviour
{
    // --- state ---
    public bool isInPattern;

    // --- player ---
    public DataPlayer CurveData;
    private LineRenderer _lineRenderer;
    public BidManager BidManager;

    // --- background ---
    public Transform Background;
    /// <summary>
    /// Line-renderer local-to-world matrix captured once in Start; Update uses it to turn the
    /// newest vertex into a world x offset.
    /// </summary>
    private Matrix4x4 _MoveMatrix;
    private Material _backgroundMaterial;

    // --- patterns ---
    public float PatternSmooth;
    public Color PatternColor;
    private Transform _transform;
    /// <summary>
    /// Baseline color and scale of the first end point, read in Awake and restored when feedback is
    /// turned off.
    /// </summary>
    private Color _endPointInitialColor;
    private Vector3 _endPointInitialScale;
    
    // --- threshold ---
    public int ResizeThreshold = 500;
    public int ResizeSize = 100; 
    
    // --- pattern name ---
    [Header("Pattern Name")]
    public Text PatternName;
    /// <summary>
    /// The x component is the anchored x the label hides at, and the y component is the anchored x
    /// it slides to when shown.
    /// </summary>
    public Vector2  PatternNamePositions;
    public SpriteRenderer[] EndPoints = new SpriteRenderer[0];

    /// <summary>
    /// Cached so SetEvents can unsubscribe the exact delegate instances it subscribed earlier; a
    /// new lambda would not match them and the old handler would stay attached.
    /// </summary>
    private Action _onBidStart;
    private Action<bool> _onBidEnd;

    /// <summary>
    /// World-space position of the newest vertex, or the origin when the line is empty.
    /// </summary>
    public Vector3 LastPoint => _lineRenderer.positionCount > 0
        ? _lineRenderer.localToWorldMatrix.MultiplyPoint(_lineRenderer.GetPosition(_lineRenderer.positionCount - 1))
        : Vector3.zero;

    private void Awake()
    {
        _lineRenderer = GetComponent<LineRenderer>();
        _transform = transform;
        // EndPoints must hold at least one renderer by this point, because the first entry
        // supplies the baseline color and scale.
        _endPointInitialColor = EndPoints[0].color;
        _endPointInitialScale = EndPoints[0].transform.localScale;
        CurveData.OnNewPoint += OnNext;
        
        SetEvents();

        // Starts the shader vector with z at 0, the same value DrawPattern tweens to for filler
        // patterns.
        _lineRenderer.material.SetVector("_Pattern",new Vector4(0,10,0,PatternSmooth));
        _lineRenderer.material.SetColor("_Color", PatternColor);
        PatternName.rectTransform.anchoredPosition = new Vector2(PatternNamePositions.x, PatternName.rectTransform.anchoredPosition.y);
    }

    public void SetEvents()
    {
        if (_onBidStart == null)
            _onBidStart = ()=> { DrawPattern(CurveData.ActivePattern); };
        if (_onBidEnd == null)
            _onBidEnd = (bool obj) => { EndPointFeedback(false, CurveData.ActivePattern); };

        // Removing the handlers first lets SetEvents be called repeatedly, as the tutorial does
        // when it toggles AlwaysDrawPattern, without stacking duplicate subscriptions.
        CurveData.OnPatternStart -= DrawPattern;
        BidManager.OnBidStart -= _onBidStart;
        BidManager.OnBidEnd -= _onBidEnd;
        
        // With AlwaysDrawPattern, every pattern start is drawn. Otherwise the active pattern is
        // drawn when a bid starts, and its feedback is cleared when the bid ends, whatever the bid
        // result.
        if(GameManager.Instance.ActiveLevel.AlwaysDrawPattern)
        {
            CurveData.OnPatternStart += DrawPattern;
        }
        else
        {
            BidManager.OnBidStart += _onBidStart;
            BidManager.OnBidEnd += _onBidEnd;
        }
    }

    

    private void Start()
    {
        // The background is the first child of the object tagged MainCamera, and it replaces any
        // value assigned in the inspector.
        Background = GameObject.FindGameObjectWithTag("MainCamera").transform.GetChild(0);
        _backgroundMaterial = Background.GetComponent<SpriteRenderer>().material;
        _MoveMatrix = _lineRenderer.localToWorldMatrix;
    }

    //subscribes to player event -> AddListener(OnNext)
    private void OnNext(Vector2 point)
    {
        var actualPosition = _lineRenderer.positionCount;
        // Only x is divided by CurveData.Resolution; y is used as given.
        point.x /= CurveData.Resolution;
        
        _lineRenderer.positionCount += 1;
        
        if (actualPosition == 0)
        {
            _lineRenderer.SetPosition(actualPosition, point); 
        }
        else
        {
            //lastPoint = last position in LineRenderer
            var lastPoint = _lineRenderer.GetPosition(actualPosition - 1);

            // The new vertex starts as a copy of the previous one, and the tween below slides it
            // to the target, so the line grows smoothly instead of jumping.
            _lineRenderer.SetPosition(actualPosition, lastPoint);
            
            // Example with the defaults 500 and 100: when actualPosition is 501, positionCount is
            // already 502, Skip(402) keeps the newest 100 vertices, and the last of those is the
            // duplicated point about to be tweened.
            if (actualPosition > ResizeThreshold)
            {
                //resized positions
                var positionsTmp = new Vector3[_lineRenderer.positionCount];
            
                _lineRenderer.GetPositions(positionsTmp);
                var resize = positionsTmp.ToList().Skip(_lineRenderer.positionCount - ResizeSize).ToArray();
            
                _lineRenderer.positionCount = ResizeSize;
                _lineRenderer.SetPositions(resize);
                actualPosition = ResizeSize - 1;
            }
            
            // The getter and setter read positionCount on every tween step, so they address
            // whichever vertex is last at that moment, even after a trim.
            DOTween.To(
                () => _lineRenderer.GetPosition(_lineRenderer.positionCount - 1), 
                x => _lineRenderer.SetPosition(_lineRenderer.positionCount - 1, x), point, 0.005f).SetEase(Ease.Linear);
        }
    }

    private void Update()
    {
        // The line and transform move only once a point exists, but the background shader is
        // updated every frame.
        if (_lineRenderer.positionCount > 0)
        {
            //position of the last position of LineRenderer, multiplied by MovementMatrix to fix possible offsets
            var multipliedPoint = _MoveMatrix.MultiplyPoint(_lineRenderer.GetPosition(_lineRenderer.positionCount - 1)) * -1;
            
            //saves player' point  to Vector3 point
            var point = transform.position;
            
            //saves multipliedPoint's x-value to Vector3 point
            point.x = multipliedPoint.x;
            
            //moves player
            transform.position = point;

            //moves line renderer
            _lineRenderer.material.SetFloat("_Position", -_transform.localPosition.x);
        }
        
        //moves background
        _backgroundMaterial.SetFloat("_Position", -_transform.localPosition.x);
    }
    
    //if the event boolean pattern changed isFiller - animates
    private void DrawPattern(PatternBase pattern)
    {
        if (pattern == null) return;
        if (!pattern.IsFiller)
        {
            isInPattern = true;
            // Visual changes wait 0.4 s. AddTo(this) ties the timer subscription to this
            // component, so the timer is disposed if the Drawer is destroyed first.
            Observable.Timer(TimeSpan.FromSeconds(0.4f)).Subscribe(x =>
            {
                EndPointFeedback(true, pattern);
                var vector2 = CurveData.ActivePatternPosition;
                // The pattern position is scaled by the transform's local scale before it goes
                // into the shader; z is tweened to 1 here and to 0 for fillers, over 1 s.
                vector2.Scale(new Vector2(_transform.localScale.x, _transform.localScale.y));
                //DoTween the material - _Pattern(x;y;z;w - x: actual position; y: nexts position; z: filler; w: offset
                _lineRenderer.material.DOVector(new Vector4(vector2.x, vector2.y, 1, PatternSmooth), "_Pattern", 1);
            }).AddTo(this);
        }
        else
        {
            isInPattern = false;
            Observable.Timer(TimeSpan.FromSeconds(0.4f)).Subscribe(x =>
            {
                EndPointFeedback(false, pattern);
                var vector2 = CurveData.ActivePatternPosition;
                vector2.Scale(new Vector2(_transform.localScale.x, _transform.localScale.y));
                //DoTween the material - _Pattern(x;y;z;w - x: actual position; y: nexts position; z: filler; w: offset
                _lineRenderer.material.DOVector(new Vector4(vector2.x, vector2.y, 0, PatternSmooth), "_Pattern", 1);
            }).AddTo(this);
        }
    }

    private void EndPointFeedback(bool enable, PatternBase pattern = null)
    {
        // With no active pattern the bid-end handler changes nothing.
        if (pattern == null) return;
        
        if (enable)
        {
            PatternNameFeedback(true, pattern);
            foreach (var endPoint in EndPoints)
            {
                // Every end point is recolored over 0.2 s, but only the first is scaled, to 1.5
                // times its baseline.
                endPoint.DOColor(PatternColor, 0.2f);
            }
            EndPoints[0].transform.DOScale(_endPointInitialScale * 1.5f, 0.2f);
        }
        else
        {
            PatternNameFeedback(false, pattern);
            foreach (var endPoint in EndPoints)
            {
                endPoint.DOColor(_endPointInitialColor, 0.2f);
            }
            EndPoints[0].transform.DOScale(_endPointInitialScale, 0.2f);
        }
    }

    private void PatternNameFeedback(bool enable, PatternBase pattern)
    {
        if (pattern == null) return;

        var name = LocalizationManager.Singleton.GetText(pattern.PatternName);
        
        if (enable)
        {
            // When the label is hidden, the text is set, the label snaps to its hidden x with a
            // zero-length tween, is activated, and then slides to the shown x.
            if (!PatternName.gameObject.activeSelf)
            {
                PatternName.text = name;
                
                // For Arabic, the label's ArabicText component is re-run on the new name.
                if(LocalizationManager.Singleton.CurrentLang == SystemLanguage.Arabic.ToString()) 
                {
                    PatternName.GetComponent<ArabicText>().Start();
                    PatternName.GetComponent<ArabicText>().FixTextForUI(name);
                }
                
                PatternName.rectTransform.DOAnchorPosX(PatternNamePositions.x, 0);
                PatternName.gameObject.SetActive(true);
                PatternName.rectTransform.DOAnchorPosX(PatternNamePositions.y, 0.5f).SetEase(Ease.OutBack);
            }
            else
            {
                if (LocalizationManager.Singleton.CurrentLang == SystemLanguage.Arabic.ToString())
                {
                    PatternName.text = name;
                    PatternName.GetComponent<ArabicText>().Start();
                    PatternName.GetComponent<ArabicText>().FixTextForUI(name);
                }
                else
                {
                    // When the label is already visible, non-Arabic names are typed over the old
                    // text for 0.5 s with rich text enabled.
                    PatternName.DOText(name, 0.5f, true, ScrambleMode.None, null).SetEase(Ease.OutBack);
                }
                // Killing the rect transform's tweens stops a running hide slide, whose completion
                // would otherwise deactivate the label after it is shown again.
                DOTween.Kill(PatternName.rectTransform);
                PatternName.rectTransform.DOAnchorPosX(PatternNamePositions.y, 0.5f).SetEase(Ease.OutBack);
            }
        }
        else
        {
            if (PatternName.gameObject.activeSelf)
            {
                // The label is deactivated only after the slide to the hidden x completes.
                PatternName.rectTransform.DOAnchorPosX(PatternNamePositions.x, 0.5f).SetEase(Ease.OutBack).OnComplete(() =>
                {
                    PatternName.gameObject.SetActive(false);
                });
            }
        }
    }
}
