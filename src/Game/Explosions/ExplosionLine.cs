/*
 * A pooled beam built from a left end, a stretched middle and a right end. LaunchTwoSide centers
 * it on a cell at a given angle. LaunchVertical and LaunchHorizontal run it along a whole column
 * or row, and Launch stretches it between two cells. Each mode places the parts, reactivates the
 * object and starts a coroutine that waits for the animator's layer-0 state to play through. The
 * coroutine then raises NeedRelease, which makes the pool despawn the line, and then calls the
 * optional callback. Launch with identical cells releases at once without showing anything.
 */
using System;
using System.Collections;
using ValviNia.Game.Items.Model;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Explosions
{
    public class ExplosionLine : MonoBehaviour
    {
        [SerializeField]
        private Transform _leftEnd;

        [SerializeField]
        private Transform _middle;

        [SerializeField]
        private Transform _rightEnd;

        [Inject]
        private Animator _animation;

        private event Action<ExplosionLine> NeedRelease;

        public void LaunchTwoSide(Coords from, float angle, Action callback = null)
        {
            gameObject.SetActive(false);
            // One unit along negative z, as in the other modes.
            transform.localPosition = from.GetLocalPosition() - Vector3.forward;
            transform.localRotation = Quaternion.Euler(0, 0, angle);

            // The ends sit one cell to each side, with the middle unscaled at the center.
            _leftEnd.localPosition = new Vector3(-Constants.CELL_SIZE, 0, 0);
            _rightEnd.localPosition = new Vector3(Constants.CELL_SIZE, 0, 0);

            _middle.localScale = Vector3.one;
            _middle.localPosition = Vector3.zero;

            gameObject.SetActive(true);
            WaitForTheEnd(callback);
        }

        /// <summary>
        /// Launch explosion in a vertical column
        /// </summary>
        /// <param name="i">Column number</param>
        /// <param name="callback">Callback function</param>
        public void LaunchVertical(int i, Action callback = null)
        {
            gameObject.SetActive(false);
            // Column i sits at x = i * CELL_SIZE. The -90 rotation turns the beam's local x axis
            // down the column across FIELD_HEIGHT cells.
            transform.localPosition = new Vector3(i*Constants.CELL_SIZE, 0, -1);
			RotateAndExpand(-90, 0, Constants.FIELD_HEIGHT);
			gameObject.SetActive(true);
            WaitForTheEnd(callback);
        }

    	/// <summary>
        /// Launch explosion in a horizontal row
        /// </summary>
        /// <param name="j">Row number</param>
        /// <param name="callback">Callback function</param>
        public void LaunchHorizontal(int j, Action callback = null)
        {
            gameObject.SetActive(false);
            // Rows go downward, so row j sits at y = -j * CELL_SIZE, and the beam spans
            // FIELD_WIDTH cells.
            transform.localPosition = new Vector3(0, -j*Constants.CELL_SIZE, -1);
			RotateAndExpand(0, 0, Constants.FIELD_WIDTH);
			gameObject.SetActive(true);
            WaitForTheEnd(callback);
        }

        public void Launch(Coords from, Coords to)
        {
            gameObject.SetActive(false);
            // Identical cells give no direction. The line stays inactive and is handed straight
            // back to the pool.
            if (from == to)
            {
                if (NeedRelease != null)
                    NeedRelease(this);
                return;
            }
            Vector3 diff = to.GetLocalPosition() - from.GetLocalPosition();
            // The angle of the vector between the cells, from atan2, is applied as a world
            // rotation about z.
            transform.rotation = Quaternion.AngleAxis(Mathf.Atan2(diff.y, diff.x)*Mathf.Rad2Deg, Vector3.forward);
            // The beam is centered halfway between the two cells.
            transform.localPosition = diff/2 - Vector3.forward + from.GetLocalPosition();
            float leftToMiddle = 0.45f;
            // For example, a distance of 2 gives endX = 2 * 0.45 + 0.45 = 1.35, and the middle is
            // scaled to 2.
            float endX = diff.magnitude*leftToMiddle + leftToMiddle;

            _middle.localScale = new Vector3(diff.magnitude, 1, 1);
            _middle.localPosition = Vector3.zero;

            _leftEnd.localPosition = new Vector3(-endX, 0, 0);
            _rightEnd.localPosition = new Vector3(endX, 0, 0);
            gameObject.SetActive(true);

            WaitForTheEnd(null);
        }

    	/// <summary>
    	/// Rotates and expands explosion by defined angle and length
    	/// </summary>
	    /// <param name="angle">Angle of explosion</param>
		/// <param name="min">Quantity of tiles enflamed in minus direction</param>
		/// <param name="max">Quantity of tiles enflamed in plus direction</param>
    	private void RotateAndExpand(float angle, int min, int max)
    	{
			transform.localRotation = Quaternion.Euler(0, 0, angle);
	        // The middle covers the cells between the two ends. For example, with min 0 and max 8,
	        // visibleX is 6. It is clamped at 0 for spans of two cells or fewer.
	        float visibleX = max - min - 2;
			if(visibleX <= 0)
				visibleX = 0;
        
			_middle.localScale = new Vector3(visibleX, 1, 1);
			// The middle is offset to the center of its span plus 0.45. For example, with visibleX
			// 6 it sits at 3 * CELL_SIZE + 0.45.
			_middle.localPosition = new Vector3(visibleX*Constants.CELL_SIZE/2 + 0.45f, 0, 0);

			// With min 0 the left end sits at the origin. The right end sits on the last cell, so
			// max 8 puts it at 7 * CELL_SIZE.
			_leftEnd.localPosition = new Vector3(-min*Constants.CELL_SIZE, 0, 0);
			_rightEnd.localPosition = new Vector3((max-1)*Constants.CELL_SIZE, 0, 0);
		}

        private void WaitForTheEnd(Action callback)
        {
            StartCoroutine(FireCallbackWithDelay(callback));
        }

        private IEnumerator FireCallbackWithDelay(Action callback)
        {
            while (true)
            {
                if (_animation.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1) break;
                yield return new WaitForEndOfFrame();
            }

            // The line is released to the pool before the callback runs.
            if (NeedRelease != null)
                NeedRelease(this);
            if (callback != null)
                callback();
        }

        public class Pool : MonoMemoryPool<ExplosionLine>
        {
            protected override void OnSpawned(ExplosionLine item)
            {
                // Paired with the unsubscribe in OnDespawned, so a reused line holds one handler
                // at a time.
                item.NeedRelease += OnNeedRelease;
                base.OnSpawned(item);
            }

            protected override void OnDespawned(ExplosionLine item)
            {
                item.NeedRelease -= OnNeedRelease;
                base.OnDespawned(item);
            }

            private void OnNeedRelease(ExplosionLine explosionLine)
            {
                Despawn(explosionLine);
            }
        }
    }
}
