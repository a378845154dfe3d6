/*
 * Draws an AnimationCurve as a line on the first child's LineRenderer and reveals it by tweening
 * the "_FillAmount" float of the line's material. Start samples the curve into points, then
 * positions the child so the chosen Pivot of the graph sits at this object's origin. At play time
 * each instance gets its own copy of the material, which is destroyed with the object. LevelData,
 * further down, is a separate Odin-serialized asset that holds per-level settings and a display
 * name with a prefix removed.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using System.Linq;
using Sirenix.OdinInspector;

public class GraphRenderer : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve GraphData;
    [SerializeField]
    [Range(10f, 100f)]
    [Tooltip("Higher values produces smoother lines but cost more perfomance")]
    public float SamplingFrequency = 10f;
    [SerializeField]
    public Vector2 Pivot;
    [SerializeField, BoxGroup("Animation Settings")]
    public float AnimationDelay;
    [SerializeField, BoxGroup("Animation Settings")]
    public Ease AnimationEase;
    [SerializeField, BoxGroup("Animation Settings")]
    public bool IsLooping;
    [SerializeField, ShowIf("IsLooping", true), BoxGroup("Animation Settings")]
    public LoopType LoopType;
    [SerializeField, ShowIf("IsLooping", true), BoxGroup("Animation Settings")]
    public int LoopingNumber;
    [SerializeField, BoxGroup("Animation Settings"), Range(0f, 1f)]
    public float InitialAnimValue;
    [SerializeField, BoxGroup("Animation Settings")]
    public float AnimationTime = 1f;
    [SerializeField, BoxGroup("Animation Settings")]
    public bool AnimateOnStart;

    protected LineRenderer _lineRenderer;
    protected Transform _lineTransform;
    protected Material _lineMaterial;
    protected float _graphLentgh;
    protected Vector3[] _points;
    protected Tween _animationTween;

    protected void Awake() {
        _lineTransform = transform.GetChild(0);
        _lineRenderer = _lineTransform.GetComponent<LineRenderer>();
        GetMaterial();
    }

    protected void OnDestroy() {
        if (Application.isPlaying) {
            Destroy(_lineMaterial);
        }
    }

    protected void Start() {
        updateGraphLength();
        setLineRendererPoints();
        updatePivot();
        if (AnimateOnStart) {
            StartAnim();
        }
    }

    /// <summary>
    /// At play time the shared material is cloned so that fill changes affect only this graph. In
    /// edit mode the fill is set to 1 so the full line is visible.
    /// </summary>
    private void GetMaterial() {
        _lineTransform = transform.GetChild(0);
        _lineRenderer = _lineTransform.GetComponent<LineRenderer>();
        if(Application.isPlaying) {
            _lineRenderer.material = new Material(_lineRenderer.sharedMaterial);
            _lineMaterial = _lineRenderer.material;
        } else {
            _lineMaterial = _lineRenderer.sharedMaterial;
        }
        if(Application.isPlaying) {
            _lineMaterial.SetFloat("_FillAmount", InitialAnimValue);
        } else {
             _lineMaterial.SetFloat("_FillAmount", 1f);
        }
    }

    /// <summary>
    /// With a length of 2.5 and a frequency of 16, the step is 0.0625, which gives ceil(40)+1 = 41
    /// points. When the length does not divide evenly, Min clamps the last x value to the length.
    /// </summary>
    private void setLineRendererPoints() {
        float deltaLength = 1f / SamplingFrequency;
        int pointsAmount = Mathf.CeilToInt(_graphLentgh / deltaLength) + 1;

        _points = new Vector3[pointsAmount];

        for (int i = 0; i < pointsAmount; i++){
            float time = Mathf.Min(i * deltaLength, _graphLentgh);
            // X values start at 0, so the curve is read at the first key's time plus the offset.
            _points[i] = new Vector3(time, GraphData.Evaluate(GraphData.keys[0].time + time), 0);
        }

        _lineRenderer.positionCount = pointsAmount;
        _lineRenderer.SetPositions(_points);
    }

    /// <summary>
    /// Needs at least one key. A single key gives length 0 and one point.
    /// </summary>
    private void updateGraphLength() {
        var firstKeyFrame = GraphData.keys[0];
        var lastKeyFrame = GraphData.keys[GraphData.length-1];

        _graphLentgh = lastKeyFrame.time - firstKeyFrame.time;
    }

    /// <summary>
    /// With Pivot.x 0.5, length 4 and scale 2, x becomes -4, which centres the graph horizontally.
    /// For y, Pivot.y 0 puts the lowest point at the origin and Pivot.y 1 puts the highest.
    /// </summary>
    private void updatePivot() {
        var Pos = _lineTransform.localPosition;

        Pos.x = -Pivot.x * _graphLentgh * this._lineTransform.localScale.x;

        float MaxPoint = _points.Max(a => a.y);
        float MinPoint = _points.Min(a => a.y);

        float graphHeight = MaxPoint - MinPoint;

        Pos.y = -(MaxPoint - (1f - Pivot.y) * graphHeight) * _lineTransform.localScale.y;
        _lineTransform.localPosition = Pos;
    }

    /// <summary>
    /// The material is fetched lazily, so this also works if it runs before Awake has set it. Loop
    /// settings are read only here, so the setters below apply from the next call. SetUpdate(true)
    /// lets the tween run independently of Time.timeScale.
    /// </summary>
    public void StartAnim() {
        if (_lineMaterial == null) { 
            GetMaterial();
        }

        _animationTween = _lineMaterial
            .DOFloat(1f, "_FillAmount", AnimationTime)
            .SetLoops(IsLooping ? LoopingNumber : 0, LoopType)
            .SetEase(AnimationEase)
            .SetDelay(AnimationDelay)
            .SetUpdate(true);
    }

    public void ResetAnim() {
        if (_lineMaterial == null) { 
            GetMaterial();
        }
        // Stops every tween whose target is this material before restoring the initial fill.
        DOTween.Kill(_lineMaterial);
        _lineMaterial.SetFloat("_FillAmount", InitialAnimValue);
    }

    /// <summary>
    /// Requires an earlier StartAnim call, because _animationTween is assigned only there.
    /// </summary>
    public void ToggleAnimPause() {
        _animationTween.TogglePause();
    }

    public void SetAnimLoop(bool isLooping) {
        IsLooping = isLooping;
    }

    public void SetLoopingNumber(int number) {
        LoopingNumber = number;
    }

    public void SetYoyoLoop(bool isYoyo) {
        LoopType = isYoyo ? LoopType.Yoyo : LoopType.Restart;
    }
}
/// <summary>
/// Odin-serialized asset that holds one level's difficulty, curve patterns, speed and bid values.
/// </summary>
public class LevelData : SerializedScriptableObject {
    [BoxGroup("General"), Range(1f, 5f)]
    public int difficulty = 1;
    [BoxGroup("General")]
    public bool AlwaysDrawPattern;
    [BoxGroup("General")]
    public int LifeLevel;

    [BoxGroup("Curve Data")]
    public List<PatternBase> Patterns;
    [BoxGroup("Curve Data")]
    public float Speed;

    [BoxGroup("Bid Data")]
    public float BidTime;
    [BoxGroup("Bid Data")]
    public float WinRef;
    [BoxGroup("Bid Data")]
    public float LoosRef;

    /// <summary>
    /// Hides the base name and returns the text after the first space. For example, "03 Bull Run"
    /// returns "Bull Run". A name with no space is returned unchanged, because IndexOf gives -1 and
    /// Remove(0,0) removes nothing.
    /// </summary>
    public string name
    {
        get {
            string tmp = base.name;
            tmp = tmp.Remove(0,tmp.IndexOf(' ')+1);
            return tmp;
        }
        set => base.name = value;
    }
}
