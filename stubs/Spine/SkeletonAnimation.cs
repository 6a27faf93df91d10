// Stands in for Spine.Unity's SkeletonAnimation: the component that advances its AnimationState with engine time.
using UnityEngine;

namespace Spine.Unity
{
    public class SkeletonAnimation : MonoBehaviour
    {
        private AnimationState _state;

        public AnimationState AnimationState => _state ?? (_state = new AnimationState());

        private void Update()
        {
            AnimationState.Update(Time.deltaTime);
        }
    }
}
