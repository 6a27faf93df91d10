/*
 * Accumulates frame time, and once 3 seconds have passed with the Operator neither visualizing nor
 * holding operations, resets the timer and plays the idle animation on a random cell's item view.
 * While the Operator is busy the timer keeps growing, so a blink follows on the first idle frame.
 * A pick that lands on an empty cell waits another 3 seconds.
 */
using ValviNia.Game.Field;
using ValviNia.Game.Operations;
using UnityEngine;
using Zenject;

namespace ValviNia.Game
{
	public class IdleAnimation : ITickable
	{
		private const float TIME_FOR_BLINK = 3;
		private readonly Field.Field.View _view;
		private readonly Field.Field _field;
		private readonly Operator _operator;
		private float _elapsedTime;

		public IdleAnimation(Field.Field.View view, Field.Field field, Operator @operator)
		{
			_view = view;
			_field = field;
			_operator = @operator;
		}
		
		public void Tick()
		{
			_elapsedTime += Time.deltaTime;
			if (_elapsedTime < TIME_FOR_BLINK)
				return;
			if (_operator.Visualizing)
				return;
			if (!_operator.Empty)
				return;
			_elapsedTime = 0;
			var cell = _field[Random.Range(0, Constants.FIELD_WIDTH), Random.Range(0, Constants.FIELD_HEIGHT)];
			if (cell.Item == null)
				return;
			var itemView = _view[cell.Item];
			if (itemView != null)
				itemView.AnimateIdle();
		}
	}
}
