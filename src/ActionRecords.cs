/*
 * Each frame, checks whether the left mouse button was released while the event system has a
 * selected object, and returns early when either check fails.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using Zenject;

namespace ValviNia
{
	using UI.Windows;

	public class ActionRecords : ITickable
	{
		public void Tick()
		{
			if (!Input.GetMouseButtonUp(0))
            {
                return;
            }

            if (EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }
		}
	}
}
