using System;
using System.Collections.Generic;

namespace ValviNia.Game
{
	/// <summary>
	/// Runs a set of moves together; the view callback fires once the last one ends.
	/// </summary>
	public class Mover
	{
		private readonly List<Move> _moves;

		public Mover(List<Move> moves)
		{
			_moves = moves;
		}

		public void UpdateModel()
		{
			foreach (var move in _moves)
				move.UpdateModel();
		}

		public void UpdateView(Action callback)
		{
			var left = _moves.Count;
			if (left == 0)
			{
				callback();
				return;
			}
			foreach (var move in _moves)
				move.UpdateView(() =>
				{
					if (--left == 0)
						callback();
				});
		}
	}
}
