/*
 * Builds and refills the match board. GenerateModel puts a plate and a tile in every cell of the
 * FIELD_WIDTH by FIELD_HEIGHT grid. It then rerolls tile colours until the Field reports no ready
 * combination, and fires FieldGenerateComplete. GenerateView creates a pooled view for each cell's
 * tile and plate. The constructor subscribes to DamageDealt. Each time that signal fires,
 * FillField drops surviving tiles down their columns and spawns replacements, hands both to the
 * Operator as spawn and move operations, and NewFieldState is fired.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Game.Destructions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Operations;
using ValviNia.Game.Signals;
using ValviNia.Tutorials;
using UnityEngine;
using Zenject;

namespace ValviNia.Game.Field
{
	public class Generator
	{
		private readonly Field _model;
		private readonly Field.View _view;
		private readonly NewFieldState _newFieldState;
		private readonly FieldGenerateComplete _generateComplete;
		private readonly Operator _operator;
		private readonly Item.Pool _tilesPool;
		private readonly Item.Pool _platesPool;
		private readonly Move.Factory _move;
		private readonly ItemView.Pool _tileViewsPool;
		private readonly ItemView.Pool _plateViewsPool;

		public Generator(Field model, FieldGenerateComplete generateComplete, DamageDealt damageDealt,
			Operator @operator, NewFieldState newFieldState,
			[Inject(Id = ItemType.Plate)] Item.Pool platesPool, [Inject(Id = ItemType.Tile)] Item.Pool tilesPool,
			Move.Factory move, [Inject(Id = ItemType.Tile)] ItemView.Pool tileViewsPool,
			[Inject(Id = ItemType.Plate)] ItemView.Pool plateViewsPool, Field.View view, [Inject(Id = "SEED")] int seed)
		{
			// -1 is the default; a fixed seed repeats the board.
			if (seed != -1) UnityEngine.Random.InitState(seed);
			_tilesPool = tilesPool;
			_move = move;
			_tileViewsPool = tileViewsPool;
			_plateViewsPool = plateViewsPool;
			_view = view;
			_platesPool = platesPool;
			_model = model;
			_generateComplete = generateComplete;
			_operator = @operator;
			_newFieldState = newFieldState;
			damageDealt.Listen(OnDestroyComplete);
		}

		public void GenerateModel()
		{
			CreateItems();
			RandomizeColors();
		}

		public Item SpawnModel(ItemType type, Coords coords)
		{
			// Tiles and plates come from separate pools. Type is assigned here, so the returned
			// item carries the requested kind whichever pool produced it.
			var item = (type == ItemType.Tile ? _tilesPool.Spawn() : _platesPool.Spawn()).SetPosition(coords);
			item.Type = type;
			// Tiles go into the cell's Item slot and plates into its Bottom slot; any other type
			// throws.
			switch (type)
			{
				case ItemType.Tile:
					_model.AddItem(item);
					break;
				case ItemType.Plate:
					_model.AddBottom(item);
					break;
				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}

			return item;
		}

		public ItemView SpawnView(Item item)
		{
			var type = item.Type;
			var view = type == ItemType.Tile ? _tileViewsPool.Spawn(item) : _plateViewsPool.Spawn(item);
			view.Type = type;
			_view.AddItem(view);
			return view;
		}

		public void GenerateView()
		{
			var cells = _model.GetAllCells();
			foreach (var cell in cells)
			{
				// Relies on GenerateModel having filled both slots of every cell, because
				// SpawnView reads the Type of each item it is given.
				SpawnView(cell.Item);
				SpawnView(cell.Bottom);
			}
		}

		private void SpawnModel(ItemType type, int i, int j)
		{
			SpawnModel(type, new Coords(i, j));
		}

		private void OnDestroyComplete()
		{
			FillField();
			_newFieldState.Fire();
		}

		private void FillField()
		{
			var spawnedCoords = new Dictionary<Coords, Vector3>();
			var list = new List<Move>();
			for (var i = 0; i < Constants.FIELD_WIDTH; i++)
			{
				var spawned = 0;
				var spawnIdent = -1;
				// Walks each column from row 7 down to row 0. Tiles are packed toward the higher
				// rows, and spawnIdent is the next free row to fill. Example with rows 5 and 6
				// empty: row 6 sets spawnIdent 6. Row 4 moves to 6, row 3 to 5, and so on until
				// row 0 lands at 2. Rows 0 and 1 end empty, with spawned = 2.
				for (var j = 7; j >= 0; j--)
				{
					var cell = _model[i, j];
					if (cell.Item == null)
					{
						spawned++;
						if (spawnIdent == -1)
							spawnIdent = j;
					}
					else if (spawnIdent != -1)
					{
						list.Add(_move.Create(cell.Item, new Coords(i, spawnIdent)));
						_model[i, spawnIdent].Item = cell.Item;
						cell.Item = null;
						spawnIdent--;
					}
				}

				// After packing, rows 0 to spawned-1 are the empty ones. Each gets a start
				// position. For spawned = 2, row 0 starts at y = 2 and row 1 at y = 2 - CELL_SIZE.
				for (var k = 0; k < spawned; k++)
				{
					var key = new Coords(i, k);
					spawnedCoords[key] = new Vector3(i * Constants.CELL_SIZE, spawned - k*Constants.CELL_SIZE);
				}
			}

			// With nothing cleared, no operations are created, but OnDestroyComplete still fires
			// NewFieldState.
			if (spawnedCoords.Count == 0)
				return;
			// The spawn operation updates the model first, so that _model[coords.Key].Item holds
			// the new tile when the moves below are built.
			_operator
				.GetFactory<SpawnOperation.Factory>()
				.Create(spawnedCoords)
				.UpdateModel();
			// Moves for new tiles are appended after the drops of existing tiles, and everything
			// is applied as a single move operation.
			list.AddRange(spawnedCoords.Select(coords =>
				_move.Create(_model[coords.Key].Item, coords.Key)));
			_operator
				.GetFactory<MoveOperation.Factory>()
				.Create(list)
				.UpdateModel();
		}

		private void RandomizeColors()
		{
			// Recolours every IColorable tile with one of six colours (Range 0 to 5) and repeats
			// over the whole board while HasCombinations is true. FieldGenerateComplete fires only
			// once a board without ready matches is reached.
			do
			{
				for (var i = 0; i < Constants.FIELD_WIDTH; i++)
				for (var j = 0; j < Constants.FIELD_HEIGHT; j++)
				{
					var colorable = _model[i, j].Item as IColorable;
					colorable?.SetColor((ItemColor) UnityEngine.Random.Range(0, 6));
				}
			} while (_model.HasCombinations());

			_generateComplete.Fire();
		}

		private void CreateItems()
		{
			for (var i = 0; i < Constants.FIELD_WIDTH; i++)
			{
				for (var j = 0; j < Constants.FIELD_HEIGHT; j++)
				{
					// Each cell gets its plate before its tile.
					SpawnModel(ItemType.Plate, i, j);
					SpawnModel(ItemType.Tile, i, j);
				}
			}
		}
	}
}
