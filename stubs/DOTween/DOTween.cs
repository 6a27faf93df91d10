// Stands in for DOTween's DOTween class: creates tweens and sequences and steps them each frame
// (Host.BeforeUpdate) on engine time; Host.Reset drops them all.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate T DOGetter<out T>();
    public delegate void DOSetter<in T>(T pNewValue);

    public static class DOTween
    {
        internal static readonly List<Tween> Tweens = new List<Tween>();
        static DOTween()
        {
            Host.Resetting += () => Tweens.Clear();
            Host.BeforeUpdate += () =>
            {
                foreach (var tween in Tweens.ToList())
                    tween.Step(Time.deltaTime);
            };
        }

        public static Sequence Sequence() => Add(new Sequence());

        public static Tweener To(DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration) =>
            Add(new TweenerCore<float>(() => getter(), x => setter(x), endValue, duration, (a, b, t) => a + (b - a) * t));

        internal static Tweener To(Func<Vector3> getter, Action<Vector3> setter, Vector3 endValue, float duration) =>
            Add(new TweenerCore<Vector3>(getter, setter, endValue, duration, (a, b, t) => a + (b - a) * t));

        // Turns the short way, as DOTween's default rotate mode does.
        internal static Tweener To(Func<Quaternion> getter, Action<Quaternion> setter, Quaternion endValue, float duration) =>
            Add(new TweenerCore<Quaternion>(getter, setter, endValue, duration, (a, b, t) =>
            {
                var sign = a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w < 0 ? -1 : 1;
                var q = new Quaternion(a.x + (sign * b.x - a.x) * t, a.y + (sign * b.y - a.y) * t, a.z + (sign * b.z - a.z) * t, a.w + (sign * b.w - a.w) * t);
                var length = (float) Math.Sqrt(q.x * q.x + q.y * q.y + q.z * q.z + q.w * q.w);
                return new Quaternion(q.x / length, q.y / length, q.z / length, q.w / length);
            }));

        private static T Add<T>(T tween) where T : Tween
        {
            Tweens.Add(tween);
            return tween;
        }
    }
}
