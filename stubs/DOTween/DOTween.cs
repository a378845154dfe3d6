// Replacement for DOTween: tweens that move their values frame by frame on the engine stand-in's player loop.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public enum Ease { Unset, Linear, InQuad, OutQuad, InOutSine, OutCubic, OutBack }
    public enum LoopType { Restart, Yoyo }
    public enum UpdateType { Normal }
    public enum ScrambleMode { None }
    public delegate void TweenCallback();
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public class Tween
    {
        internal readonly object _target;
        internal bool _active = true, _relative, _from;
        internal Func<float> _startup;
        internal Action<float> _apply;
        float _duration, _delay, _time, _overshoot = 1.70158f;
        int _loops = 1;
        bool _unscaled, _speedBased, _started, _paused;
        Ease _ease;
        LoopType _loopType;
        TweenCallback _onComplete;

        internal Tween(object target, float duration)
        {
            _target = target;
            _duration = duration;
            DOTween.Add(this);
        }

        public Tween SetEase(Ease ease, float overshoot = 1.70158f)
        {
            _ease = ease;
            _overshoot = overshoot;
            return this;
        }

        public Tween SetDelay(float delay)
        {
            _delay = delay;
            return this;
        }

        public Tween SetRelative(bool isRelative = true)
        {
            _relative = isRelative;
            return this;
        }

        public Tween SetLoops(int loops, LoopType loopType)
        {
            _loops = loops == 0 ? 1 : loops;
            _loopType = loopType;
            return this;
        }

        public Tween SetUpdate(bool isIndependentUpdate)
        {
            _unscaled = isIndependentUpdate;
            return this;
        }

        public Tween SetUpdate(UpdateType updateType, bool isIndependentUpdate) => SetUpdate(isIndependentUpdate);

        public Tween SetSpeedBased(bool isSpeedBased = true)
        {
            _speedBased = isSpeedBased;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            _onComplete = action;
            return this;
        }

        public Tween From()
        {
            _from = true;
            Start();
            _apply?.Invoke(0);
            return this;
        }

        public void TogglePause() => _paused = !_paused;

        public CustomYieldInstruction WaitForCompletion() => new Wait(this);

        void Start()
        {
            if (_started)
            {
                return;
            }
            _started = true;
            float length = _startup == null ? 0 : _startup();
            if (_speedBased)
            {
                _duration = _duration > 0 ? length / _duration : 0;
            }
        }

        internal void Step()
        {
            if (_target is UnityEngine.Object o && o == null)
            {
                _active = false;
                return;
            }
            if (_paused)
            {
                return;
            }
            _time += _unscaled ? Time.unscaledDeltaTime : Time.deltaTime;
            if (_time < _delay)
            {
                return;
            }
            Start();
            float elapsed = (_time - _delay) / _duration;
            if (_duration <= 0 || (_loops > 0 && elapsed >= _loops))
            {
                Kill(true);
                return;
            }
            int loop = (int)elapsed;
            float p = elapsed - loop;
            _apply?.Invoke(Evaluate(_loopType == LoopType.Yoyo && loop % 2 == 1 ? 1 - p : p));
        }

        internal void Kill(bool complete)
        {
            if (!_active)
            {
                return;
            }
            _active = false;
            if (complete)
            {
                Start();
                _apply?.Invoke(_loopType == LoopType.Yoyo && _loops % 2 == 0 ? 0 : 1);
                _onComplete?.Invoke();
            }
        }

        float Evaluate(float p)
        {
            switch (_ease)
            {
                case Ease.Linear: return p;
                case Ease.InQuad: return p * p;
                case Ease.InOutSine: return -0.5f * ((float)Math.Cos(Math.PI * p) - 1);
                case Ease.OutCubic: p -= 1; return p * p * p + 1;
                case Ease.OutBack: p -= 1; return p * p * ((_overshoot + 1) * p + _overshoot) + 1;
                default: return -p * (p - 2);
            }
        }

        sealed class Wait : CustomYieldInstruction
        {
            readonly Tween _tween;

            public Wait(Tween tween)
            {
                _tween = tween;
            }

            public override bool keepWaiting => _tween._active;
        }
    }

    public static class DOTween
    {
        static readonly List<Tween> _tweens = new List<Tween>();

        static DOTween()
        {
            PlayerLoop.OnUpdate += Update;
            Application.quitting += () =>
            {
                _tweens.ForEach(t => t._active = false);
                _tweens.Clear();
            };
        }

        internal static void Add(Tween tween) => _tweens.Add(tween);

        static void Update()
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                try
                {
                    if (tween._active)
                    {
                        tween.Step();
                    }
                }
                catch (Exception e)
                {
                    tween._active = false;
                    Console.Error.WriteLine("DOTween: a tween was killed: " + e.Message);
                }
            }
            _tweens.RemoveAll(t => !t._active);
        }

        /// <summary>
        /// Matches tweens only by target reference and returns nothing, whereas DOTween also
        /// matches ids given with SetId and returns how many it killed.
        /// </summary>
        public static void Kill(object targetOrId, bool complete = false)
        {
            foreach (Tween tween in _tweens.ToArray())
            {
                if (targetOrId != null && tween._target == targetOrId)
                {
                    tween.Kill(complete);
                }
            }
        }

        public static Tween To(DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration) =>
            ShortcutExtensions.Vector(null, () => getter(), v => setter(v), endValue, duration);
    }

    public static class DOVirtual
    {
        public static Tween DelayedCall(float delay, TweenCallback callback, bool ignoreTimeScale = true) =>
            new Tween(null, delay).SetUpdate(ignoreTimeScale).OnComplete(callback);
    }

    public static class ShortcutExtensions
    {
        public static Tween DOScale(this Transform target, float endValue, float duration) =>
            target.DOScale(Vector3.one * endValue, duration);

        public static Tween DOScale(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);

        public static Tween DOScaleX(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration);

        public static Tween DOScaleY(this Transform target, float endValue, float duration) =>
            Float(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration);

        /// <summary>
        /// Lerps the Euler angles component by component, unlike DOTween's default RotateMode.Fast,
        /// which takes the shortest way; going from 350 to 10 degrees here turns back through 180.
        /// </summary>
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration) =>
            Vector(target, () => target.eulerAngles, v => target.rotation = Quaternion.Euler(v), endValue, duration);

        public static Tween DOPunchScale(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Punch(target, () => target.localScale, v => target.localScale = v, punch, duration, vibrato, elasticity);

        /// <summary>
        /// snapping is ignored here; in DOTween true rounds the values to whole numbers.
        /// </summary>
        public static Tween DOPunchPosition(this Transform target, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1, bool snapping = false) =>
            Punch(target, () => target.localPosition, v => target.localPosition = v, punch, duration, vibrato, elasticity);

        public static void DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);

        public static void DOComplete(this Component target) => DOTween.Kill(target, true);

        public static Tween DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
            Vector(target, () => target.anchoredPosition, v => target.anchoredPosition = v, endValue, duration);

        public static Tween DOAnchorPosX(this RectTransform target, float endValue, float duration) =>
            Float(target, () => target.anchoredPosition.x, x => target.anchoredPosition = new Vector2(x, target.anchoredPosition.y), endValue, duration);

        public static Tween DOAnchorPosY(this RectTransform target, float endValue, float duration) =>
            Float(target, () => target.anchoredPosition.y, y => target.anchoredPosition = new Vector2(target.anchoredPosition.x, y), endValue, duration);

        public static Tween DOSizeDelta(this RectTransform target, Vector2 endValue, float duration) =>
            Vector(target, () => target.sizeDelta, v => target.sizeDelta = v, endValue, duration);

        public static Tween DOFade(this Graphic target, float endValue, float duration) =>
            Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);

        public static Tween DOFade(this SpriteRenderer target, float endValue, float duration) =>
            Float(target, () => target.color.a, a => target.color = new Color(target.color.r, target.color.g, target.color.b, a), endValue, duration);

        public static Tween DOFade(this CanvasGroup target, float endValue, float duration) =>
            Float(target, () => target.alpha, a => target.alpha = a, endValue, duration);

        public static Tween DOColor(this Graphic target, Color endValue, float duration) =>
            Vector(target, () => target.color, v => target.color = v, endValue, duration);

        public static Tween DOColor(this SpriteRenderer target, Color endValue, float duration) =>
            Vector(target, () => target.color, v => target.color = v, endValue, duration);

        public static Tween DOFloat(this Material target, float endValue, string property, float duration) =>
            Float(target, () => target.GetFloat(property), x => target.SetFloat(property, x), endValue, duration);

        public static Tween DOVector(this Material target, Vector4 endValue, string property, float duration) =>
            Vector(target, () => target.GetVector(property), v => target.SetVector(property, v), endValue, duration);

        /// <summary>
        /// richTextEnabled, scrambleMode and scrambleChars are ignored here, while DOTween skips
        /// rich-text tags when richTextEnabled is true and can scramble the characters not yet
        /// written.
        /// </summary>
        public static Tween DOText(this Text target, string endValue, float duration, bool richTextEnabled = true, ScrambleMode scrambleMode = ScrambleMode.None, string scrambleChars = null)
        {
            Tween tween = new Tween(target, duration);
            string start = "";
            tween._startup = () =>
            {
                start = target.text ?? "";
                return endValue.Length;
            };
            tween._apply = p =>
            {
                int n = Math.Clamp((int)Math.Round(endValue.Length * p), 0, endValue.Length);
                int kept = start.Length > endValue.Length ? start.Length - (int)(start.Length * (float)n / endValue.Length) : start.Length - n;
                target.text = endValue.Substring(0, n) + (n < endValue.Length && n < start.Length ? start.Substring(n, kept) : "");
            };
            return tween;
        }

        internal static Tween Float(object target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Make(target, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b, (a, b) => Math.Abs(b - a));

        internal static Tween Vector(object target, DOGetter<Vector4> getter, DOSetter<Vector4> setter, Vector4 endValue, float duration) =>
            Make(target, getter, setter, endValue, duration, (a, b, p) => a + (b - a) * p, (a, b) => a + b, (a, b) => (b - a).magnitude);

        static Tween Make<T>(object target, DOGetter<T> getter, DOSetter<T> setter, T endValue, float duration, Func<T, T, float, T> lerp, Func<T, T, T> add, Func<T, T, float> distance)
        {
            Tween tween = new Tween(target, duration);
            T start = default, end = default;
            tween._startup = () =>
            {
                T current = getter();
                T to = tween._relative ? add(current, endValue) : endValue;
                (start, end) = tween._from ? (to, current) : (current, to);
                return distance(start, end);
            };
            tween._apply = p => setter(lerp(start, end, p));
            return tween;
        }

        static Tween Punch(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 punch, float duration, int vibrato, float elasticity)
        {
            Tween tween = new Tween(target, duration);
            Vector3 start = default;
            int halfWaves = Math.Max(2, (int)(vibrato * duration));
            tween._startup = () =>
            {
                start = getter();
                return punch.magnitude;
            };
            tween._apply = p =>
            {
                float wave = (float)Math.Sin(Math.PI * halfWaves * p);
                setter(start + punch * ((wave < 0 ? wave * elasticity : wave) * (1 - p)));
            };
            return tween;
        }
    }
}
