// Stands in for DOTween's Ease: the eases the game names, computed from their names.
using System;

namespace DG.Tweening
{
    /// <summary>
    /// DOTween's Ease has many more members, such as OutBounce.
    /// </summary>
    public enum Ease
    {
        Linear,
        InSine, OutSine, InOutSine,
        OutQuad,
        OutCubic, InOutCubic,
        InBack, OutBack, InOutBack
    }

    internal static class Eases
    {
        public static float Evaluate(Ease ease, float t)
        {
            var name = ease.ToString();
            if (name.StartsWith("InOut"))
                return t < 0.5f ? In(name.Substring(5), t * 2) / 2 : 1 - In(name.Substring(5), 2 - t * 2) / 2;
            if (name.StartsWith("Out"))
                return 1 - In(name.Substring(3), 1 - t);
            return name.StartsWith("In") ? In(name.Substring(2), t) : t;
        }

        private static float In(string kind, float t)
        {
            switch (kind)
            {
                case "Sine": return 1 - (float) Math.Cos(t * Math.PI / 2);
                case "Quad": return t * t;
                case "Cubic": return t * t * t;
                default: return t * t * (2.70158f * t - 1.70158f);
            }
        }
    }
}
