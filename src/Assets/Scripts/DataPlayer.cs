/*
 * Produces the level's curve as a stream of points, one per tick of a pausable timer. Each point
 * pairs a running tick counter with the next value taken from a queue of pattern data. NextData
 * picks a pattern, pushes its values into that queue, and subscribes to start the next pattern
 * when the counter reaches this pattern's last index, so patterns follow each other. Fillers play
 * by default; a random delay coroutine sets a flag so the next pick is a non-filler pattern, and a
 * new delay starts each time such a pattern ends. Pause and Play stop and restart the timer and
 * set the time scale.
 */
using System.Collections.Generic;
using System;
using UnityEngine;
using DG.Tweening;
using UniRx;
using System.Collections;
using Sirenix.OdinInspector;

public class DataPlayer : MonoBehaviour
{    
    /// <summary>
    /// X range of the current pattern in counter units divided by Resolution.
    /// </summary>
    [NonSerialized] public Vector2 ActivePatternPosition;

    /// <summary>
    /// Ticks per unit of speed: the timer period is 1 / (speed * Resolution) seconds, so speed 2
    /// and Resolution 5 give a tick every 0.1 s.
    /// </summary>
    [Header("Resolution")]
    public float Resolution = 1;

    protected float _speed = 1;

    //Delay comportement
    [Header("Pattern Random")]
    [MinMaxSlider(0, 10, true)]
    public Vector2 firstPatternDelay = new Vector2(1, 3);

    [MinMaxSlider(0, 10, true)]
    public Vector2 noPatternDelay = new Vector2(1, 3);
    protected Coroutine _patternRandomCoroutine;
    /// <summary>
    /// Set by PatternDelay; the next NextData picks a non-filler pattern and clears it.
    /// </summary>
    protected bool _forcePattern;
    protected bool _launchDelay;

    protected List<PatternBase> _patterns;
    protected PatternBase _activePattern;
    /// <summary>
    /// Queue of curve values; each is paired with one tick by Zip.
    /// </summary>
    protected Subject<float> _datasFlow = new Subject<float>();
    protected int _startTimeSaved;
    protected float _offsetSaved;
    /// <summary>
    /// Keeps counting across pauses, so point x values continue after a resume instead of
    /// restarting.
    /// </summary>
    protected long _counter = 0;

    protected Subject<Unit> _pauseSubject;
    protected Subject<Unit> _resumeSubject;

    /// <summary>
    /// Ticks zipped with curve values; every subscription forms its own Zip, which only sees values
    /// pushed after it subscribes.
    /// </summary>
    protected IObservable<Vector2> _pointsFlowPausable;

    public float Speed {
        get { return _speed; }
    }

    public PatternBase ActivePattern {
        get { return _activePattern; }
    }

    public virtual event Action<Vector2> OnNewPoint;
    public virtual event Action<PatternBase> OnPatternStart;
    public virtual event Action<PatternBase> OnPatternEnd;

    protected virtual void Awake() {
        LoadLevelData();
    }


    /// <summary>
    /// Reads speed and patterns from the active level, or destroys the object when there is none.
    /// </summary>
    public void LoadLevelData() {
        LevelData lvl = GameManager.Instance.ActiveLevel;
        if (lvl == null) {
            Destroy(gameObject);
            return;
        }
        _speed = lvl.Speed;

        _patterns = lvl.Patterns;
    }

	protected virtual void Start () {
        _pauseSubject = new Subject<Unit>();
        _resumeSubject = new Subject<Unit>();

        //Interval avec possibilité de pause
        var interval = Observable.Interval(TimeSpan.FromSeconds(1 / (_speed * Resolution)), Scheduler.ThreadPool)
            .ObserveOnMainThread();

        // The first timer runs until a pause; each resume brings a new timer that also runs until
        // the next pause, and all of them are flattened into one counter stream.
        var pausableInterval = _resumeSubject.Select(x => interval.TakeUntil(_pauseSubject))
            .StartWith(interval.TakeUntil(_pauseSubject))
            .SelectMany(x => x)
            .Select(x => _counter++)
            .Publish();
        // Publish and Connect share one set of ticks among every subscriber, including the Zips
        // made in NextData.
        pausableInterval.Connect().AddTo(this);

        _pointsFlowPausable = pausableInterval.Zip(_datasFlow, (x, y) => new Vector2(x, y));

        _pointsFlowPausable.Subscribe(x => NewPoint(x))
            .AddTo(this);

        // A first value of 0 is queued before any pattern data, so the first tick gives the point
        // (0, 0).
        _datasFlow.OnNext(0);
        NextData(0, 0);
        // The first non-filler pattern is scheduled after a random delay within firstPatternDelay.
        float delay = UnityEngine.Random.Range(firstPatternDelay.x, firstPatternDelay.y);
        _patternRandomCoroutine = StartCoroutine(PatternDelay(delay));
	}

    /// <summary>
    /// Ends the current pattern, picks the next one, queues its values, and arranges to be called
    /// again when its last point is emitted.
    /// </summary>
    protected virtual void NextData(int startTime, float offset) {
        if (OnPatternEnd != null && _activePattern != null) {
            OnPatternEnd.Invoke(_activePattern);
        }
        // Ending a non-filler pattern starts the delay toward the next non-filler.
        if (_activePattern != null) {
            PatternEnd(_activePattern);
        }
        if (GameManager.Instance.ActiveLevel == null){
			return;
		}

        // In the tutorial any pattern may be picked at random, filler or not.
        if (!GameManager.Instance.menu.isInTutorial) {
            if (!_forcePattern) {
                _activePattern = GetFiller();
            }
            else {
                _forcePattern = false;
                _activePattern = GetPattern();
                // Falls back to a filler when the level has no non-filler pattern.
                if (_activePattern == null) {
                    _activePattern = GetFiller();
                }
                _launchDelay = true;
            }
        } else {
            _activePattern = GameManager.Instance.ActiveLevel.Patterns[UnityEngine.Random.Range(0, GameManager.Instance.ActiveLevel.Patterns.Count)];
        }

        // Without any pattern no data is queued and the chain of NextData calls stops here.
        if (_activePattern == null) {
            return;
        }
		
        
        // Samples the pattern at steps of 1 / Resolution, using the offset passed from the
        // previous pattern's last point.
        float[] array = _activePattern.RetrieveDatas(1f / Resolution, offset);
        int length = array.Length;

        // For example startTime 20, 10 values and Resolution 5 give the range (4, 5.8).
        ActivePatternPosition = new Vector2(startTime / Resolution, (startTime + length - 1) / Resolution);

        // Subscribed before the values are queued so this Zip receives them; once the counter
        // reaches the last index, NextData runs with the next start index and that point's y as
        // the offset.
        _pointsFlowPausable.First(x => x.x >= startTime + length - 1)
        .Subscribe(x => NextData(startTime + length, x.y))
        .AddTo(this);

        //Send datas
        for(int i = 0; i < length; i++) {
            _datasFlow.OnNext(array[i]);
        }

        if (_activePattern != null) {
            PatternStart(_activePattern);
        }
    }

    private IEnumerator PatternDelay(float delay) {
        yield return new WaitForSeconds(delay);
        _forcePattern = true;
        _patternRandomCoroutine = null;
    }

    /// <summary>
    /// Returns a random filler pattern, or null when the level has none.
    /// </summary>
    private PatternBase GetFiller() {
        PatternBase pattern = null;

        //Check if no filler and return NULL
        bool hasFiller = false;
        // Checked first because the retry loop below would never end on a level with no filler.
        foreach(PatternBase p in GameManager.Instance.ActiveLevel.Patterns) {
            if( p.IsFiller) {
                hasFiller = true;
                break;
            }
        }
        if (!hasFiller) {
            Debug.LogWarning("No filler!", this);
            return null;
        }
        

        //Loop until IsFiller
        do {
            if (GameManager.Instance.ActiveLevel == null || GameManager.Instance.ActiveLevel.Patterns.Count == 0){
                return null;
            }
            pattern = GameManager.Instance.ActiveLevel.Patterns[
                UnityEngine.Random.Range(0, GameManager.Instance.ActiveLevel.Patterns.Count)];
        } while (!pattern.IsFiller);
        return pattern;
    }

    /// <summary>
    /// Returns a random non-filler pattern, or null when there is none; the scan first rules out an
    /// endless retry loop.
    /// </summary>
    private PatternBase GetPattern() {
        PatternBase pattern = null;

        //Check if no pattern and return NULL
        bool hasPattern = false;
        foreach(PatternBase p in GameManager.Instance.ActiveLevel.Patterns) {
            if( !p.IsFiller) {
                hasPattern = true;
                break;
            }
        }
        if (!hasPattern) {
            Debug.LogWarning("No Pattern!", this);
            return null;
        }
        
        //Loop until IsPattern
        do {
            if (GameManager.Instance.ActiveLevel == null || GameManager.Instance.ActiveLevel.Patterns.Count == 0){
                return null;
            }
            pattern = GameManager.Instance.ActiveLevel.Patterns[
                UnityEngine.Random.Range(0, GameManager.Instance.ActiveLevel.Patterns.Count)];
        } while (pattern.IsFiller);
        return pattern;
    }

    /// <summary>
    /// After a non-filler pattern ends, a new random delay within noPatternDelay schedules the next
    /// one; ending a filler starts no delay.
    /// </summary>
    protected void PatternEnd(PatternBase pattern) {
        if (!pattern.IsFiller) {
            float delay = UnityEngine.Random.Range(noPatternDelay.x, noPatternDelay.y);
            _patternRandomCoroutine = StartCoroutine(PatternDelay(delay));
        }
    }

    protected void PatternStart(PatternBase pattern) {
        if (OnPatternStart != null) {
            OnPatternStart.Invoke(pattern);
        }
    }

    protected void NewPoint(Vector2 point) {
        if (OnNewPoint != null) {
            OnNewPoint.Invoke(point);
        }
    }

    /// <summary>
    /// Ends the running timer through the pause subject and freezes time; the counter stays where
    /// it was.
    /// </summary>
    public virtual void Pause() {
        _pauseSubject.OnNext(Unit.Default);
        Time.timeScale = 0;
        GameManager.Instance.Pause = true;
    }

    /// <summary>
    /// Starts a new timer through the resume subject and restores normal time.
    /// </summary>
    public virtual void Play() {
        _resumeSubject.OnNext(Unit.Default);
        Time.timeScale = 1;
        GameManager.Instance.Pause = false;
    }

    private void OnApplicationPause(bool pauseStatus) {
        // The subjects only exist after Start, so application pause events before that are
        // ignored.
        if (_resumeSubject == null) {
            return;
        }
        if (pauseStatus) {
            Pause();
        } else {
            Play();
        }
    }
}
