using System;
using ValviNia.Game.Items.Model;
using DG.Tweening;

namespace ValviNia.Game
{
	/// <summary>
	/// Moves one item to a cell: UpdateModel sets its position, UpdateView slides its view there.
	/// </summary>
	public class Move
	{
		private const float DURATION = 0.3f;
		private readonly Coords _target;
		private readonly Field.Field.View _view;

		public Item ItemModel { get; private set; }

		public Move(Item item, Coords target, Field.Field.View view)
		{
			ItemModel = item;
			_target = target;
			_view = view;
		}

		public void UpdateModel()
		{
			ItemModel.Position = _target;
		}

		public void UpdateView(Action callback)
		{
			var view = _view[ItemModel];
			view.transform.DOLocalMove(_target.GetLocalPosition(), DURATION).OnComplete(() =>
			{
				view.SetPosition(_target);
				callback();
			});
		}

		public class Factory : Zenject.Factory<Item, Coords, Move>
		{
		}
	}
}
