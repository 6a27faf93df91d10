// Stands in for DOTween's Tween, Tweener and Sequence: tweens play on engine time (Time.deltaTime)
// with delay, loops (Restart, Yoyo), eases and callbacks; a sequence plays the tweens placed in it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType
    {
        Restart,
        Yoyo
    }

    public abstract class Tween
    {
        internal float Duration;
        internal float Delay;
        internal int Loops = 1;
        internal LoopType LoopType;
        internal Ease Ease = Ease.OutQuad;
        internal TweenCallback OnStartCallback, OnStepCompleteCallback, OnCompleteCallback;
        internal bool Nested, Killed;
        internal bool Playing = true;

        private float _time;
        private int _steps;
        private bool _started, _startFired, _complete;

        internal float FullDuration => Delay + Duration * (Loops < 0 ? 1 : Loops);

        public void Kill(bool complete = false)
        {
            if (Killed)
                return;
            if (complete && !_complete)
                Render(Loops < 0 ? _time : float.MaxValue);
            Killed = true;
            DOTween.Tweens.Remove(this);
        }

        public void Goto(float to, bool andPlay = false)
        {
            Render(Delay + to);
            Playing = andPlay;
        }

        internal void Step(float delta)
        {
            if (Playing && !Killed)
                Render(_time + delta);
        }

        /// <summary>Shows the tween at a time counted from its creation, delay included, raising the callbacks it passes.</summary>
        internal void Render(float time)
        {
            var back = time < _time;
            _time = time;
            if (time < Delay)
            {
                if (_started)
                    Apply(0, true);
                _started = _complete = false;
                _steps = 0;
                return;
            }
            if (!_started)
            {
                _started = true;
                Startup();
                if (!_startFired)
                {
                    _startFired = true;
                    OnStartCallback?.Invoke();
                }
            }
            if (_complete && !back)
                return;

            var loops = Duration <= 0 ? 1 : Loops < 0 ? int.MaxValue : Loops;
            var cycles = Duration > 0 ? (time - Delay) / (double) Duration : double.PositiveInfinity;
            var completedLoops = (int) Math.Min(Math.Floor(cycles), loops);
            if (completedLoops < _steps)
                _complete = false;
            _steps = Math.Max(Math.Min(_steps, completedLoops), completedLoops - 100);
            while (_steps < completedLoops && !Killed)
            {
                Apply(LoopType == LoopType.Yoyo && _steps % 2 == 1 ? 0 : 1, false);
                _steps++;
                OnStepCompleteCallback?.Invoke();
                if (_steps < loops)
                    Restart();
            }
            if (Killed)
                return;
            if (_steps >= loops)
            {
                _complete = true;
                OnCompleteCallback?.Invoke();
                if (!Nested)
                    Kill();
                return;
            }
            var position = (float) (cycles - completedLoops);
            Apply(LoopType == LoopType.Yoyo && completedLoops % 2 == 1 ? 1 - position : position, back);
        }

        internal void Rewind()
        {
            _time = 0;
            _steps = 0;
            _started = _complete = false;
        }

        internal virtual void Startup() { }
        internal virtual void Restart() { }
        internal abstract void Apply(float position, bool back);
    }

    public abstract class Tweener : Tween
    {
        public abstract Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1);
        internal abstract void SetFrom();
    }

    internal class TweenerCore<T> : Tweener
    {
        private readonly Func<T> _getter;
        private readonly Action<T> _setter;
        private readonly Func<T, T, float, T> _lerp;
        private T _start, _end;
        private bool _captured;

        public TweenerCore(Func<T> getter, Action<T> setter, T end, float duration, Func<T, T, float, T> lerp)
        {
            _getter = getter;
            _setter = setter;
            _end = end;
            Duration = duration;
            _lerp = lerp;
        }

        internal override void Startup()
        {
            if (!_captured)
                _start = _getter();
            _captured = true;
        }

        internal override void Apply(float position, bool back) => _setter(_lerp(_start, _end, Eases.Evaluate(Ease, position)));

        internal override void SetFrom()
        {
            _start = _end;
            _end = _getter();
            _captured = true;
            _setter(_start);
        }

        public override Tweener ChangeValues(object newStartValue, object newEndValue, float newDuration = -1)
        {
            _start = To(newStartValue);
            _end = To(newEndValue);
            _captured = true;
            if (newDuration > 0)
                Duration = newDuration;
            Rewind();
            return this;
        }

        private static T To(object value) => value is IConvertible ? (T) Convert.ChangeType(value, typeof(T)) : (T) value;
    }

    public sealed class Sequence : Tween
    {
        private readonly List<(float at, Tween tween)> _items = new List<(float, Tween)>();
        private float _lastAt;

        internal Sequence()
        {
            Ease = Ease.Linear;
        }

        public Sequence Append(Tween tween) => Add(Duration, tween);

        public Sequence Join(Tween tween) => Add(_lastAt, tween);

        public Sequence Insert(float atPosition, Tween tween) => Add(atPosition, tween);

        public Sequence AppendInterval(float interval)
        {
            Duration += interval;
            return this;
        }

        public Sequence PrependInterval(float interval)
        {
            for (var i = 0; i < _items.Count; i++)
                _items[i] = (_items[i].at + interval, _items[i].tween);
            Duration += interval;
            _lastAt += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            var call = new TweenerCore<float>(() => 0, x => { }, 0, 0, (a, b, t) => 0) {OnCompleteCallback = callback};
            return Add(Duration, call);
        }

        /// <summary>
        /// DOTween refuses, with a warning, a killed or already nested tween and any add after the
        /// sequence has started; this stub adds it regardless.
        /// </summary>
        private Sequence Add(float at, Tween tween)
        {
            DOTween.Tweens.Remove(tween);
            tween.Nested = true;
            _items.Add((at, tween));
            _lastAt = at;
            Duration = Math.Max(Duration, at + tween.FullDuration);
            return this;
        }

        internal override void Restart()
        {
            foreach (var item in _items)
                item.tween.Rewind();
        }

        internal override void Apply(float position, bool back)
        {
            var time = Eases.Evaluate(Ease, position) * Duration;
            foreach (var item in back ? _items.AsEnumerable().Reverse() : _items.ToList())
                if (!Killed)
                    item.tween.Render(time - item.at);
        }
    }
}
