/*
 * Scales an object in with an elastic tween after a delay set by its Order, first playing the
 * appear sound when the object carries a Button.
 */
using System;
using ValviNia.Extensions;
using ValviNia.SoundFX;
using DG.Tweening;
using UnityEngine;

namespace ValviNia.UI
{
    public class AnimatedAppearance : MonoBehaviour
    {
        public int Order;

        public void Appear (Action callback)
        {
            if ( GetComponent<UnityEngine.UI.Button>() != null ) Sounds.Play(Track.Name.ButtonAppear);
            // Each Order step adds 0.05 seconds, so Order 4 waits 0.2 seconds; Orders 0 and 1 fall
            // below 0.1 and are raised to 0.1.
            var delay = Order * 0.05f;
            
            // The callback is optional and runs once the scale tween ends.
            transform.DoScaleFastElastic(0.3f)
                .AppendCallback(() => { if (callback != null) callback(); })
                .PrependInterval( Math.Abs(delay) < 0.1f ? 0.1f : delay ); // DOTween не отрабатывает задержку переданную в PrependInterval если она меньше 0.1f 
        }

        public void Hide ()
        {
            transform.SetScale(0f);
        }
    }
}
