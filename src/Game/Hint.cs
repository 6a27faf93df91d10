/*
 * Points out a move by nudging two board items toward each other after a delay, looping until
 * stopped. Start first stops any running hint and gives up if any coord lacks an item or an item
 * view. Each item moves a fifteenth of the gap between them in yoyo loops. Stop rewinds the
 * sequence to its start so the items return to place, then kills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Field;
using ValviNia.Game.Items.Model;
using DG.Tweening;

namespace ValviNia.Game
{
	public class Hint : IDisposable
	{
		private readonly Field.Field.View _view;
		private readonly Field.Field _field;
		private Sequence _sequence;

		public Hint(Field.Field field, Field.Field.View view)
		{
			_field = field;
			_view = view;
		}

		public void Start(List<Coords> items, float delay)
		{
			Stop();
			if (items.Count <= 0)
				return;

			if (items.Any(x => _field[x].Item == null || _view[_field[x].Item] == null))
				return;

			var item1 = _view[_field[items[0]].Item].transform;
			// Reads items[1], so a non-empty list needs at least two coords.
			var item2 = _view[_field[items[1]].Item].transform;
			var delta = (item1.position - item2.position) / 15f;
			_sequence = DOTween.Sequence()
				.AppendInterval(delay)
				.Append(item1.DOMove(item1.position - delta, 0.25f).SetEase(Ease.InOutCubic).SetLoops(int.MaxValue, LoopType.Yoyo))
				.Join(item2.DOMove(item2.position + delta, 0.25f).SetEase(Ease.InOutCubic).SetLoops(int.MaxValue, LoopType.Yoyo));
		}

		public void Stop()
		{
			if (_sequence == null)
				return;
			_sequence.Goto(0, false);
			_sequence.Kill(false);
			_sequence = null;
		}

		public void Dispose()
		{
			Stop();
		}
	}
}
