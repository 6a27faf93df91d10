// Stands in for Spine.Unity's SkeletonAnimation: the component that advances its AnimationState with engine time.
using System;
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        [NonSerialized] private AnimationState _state;

        public AnimationState AnimationState => _state ?? (_state = new AnimationState());

        private void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
