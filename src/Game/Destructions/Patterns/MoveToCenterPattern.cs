/*
 * Pulls the items of a group onto one cell and then damages them. Run queues the sound and picks
 * the target position. It lifts the center item forward, creates a Move for each node that has a
 * cached cell and a view, and runs the moves through Mover. OnMoveFinish then pushes the moved
 * items back in z and reapplies the changed cell's super type. It explodes that cell's bottom
 * item, visualizes damage for every node and calls the callback after the last one finishes.
 */
using System;
using System.Collections.Generic;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.SoundFX;
using UnityEngine;
using Object = UnityEngine.Object;

namespace ValviNia.Game.Destructions.Patterns
{
    public class MoveToCenterPattern : IDamagePattern
    {
        private readonly Destroyer _destroyer;
        private readonly Move.Factory _move;
        private readonly Field.Field.View _view;

        /// <summary>
        /// Kept for OnMoveFinish, which runs later, after the moves.
        /// </summary>
        private DestroyGroup _group;
        /// <summary>
        /// Moves of the current run; Run empties it first, so a reused instance moves only its
        /// new group.
        /// </summary>
        private List<Move> _moves = new List<Move>();

        public MoveToCenterPattern(Destroyer destroyer, Move.Factory move, Field.Field.View view)
        {
            _destroyer = destroyer;
            _move = move;
            _view = view;
        }

        public void Run(DestroyGroup group, Action callback = null)
        {
            // A SuperLong target plays MoveToCenter5, and any other plays MoveToCenter4.
            Sounds.MatchSound.Add(group.TargetSuperType == SuperType.SuperLong
                                      ? Track.Name.MoveToCenter5
                                      : Track.Name.MoveToCenter4);

            _group = group;
            _moves.Clear();

            // The target is the changed cell when there is one, and otherwise the first node's
            // cell.
            Coords position = group.CachedChangedCell == null
                                  ? group.Nodes[0].Cell.Position
                                  : group.CachedChangedCell.Position;

            //bring center item to the front
            if (group.CachedChangedCell != null && group.CachedChangedCell.Item != null)
            {
                ItemView v = _view[group.CachedChangedCell.Item];
                // Per the comment above, moving it one unit along negative z brings it to the
                // front, over the items that arrive on it.
                if (v != null) v.SetLocalPosition(v.transform.localPosition - new Vector3(0, 0, 1));
            }

            foreach (DestroyNode n in group.Nodes)
            {
                // Nodes without a cached cell get no move but are still damaged in OnMoveFinish.
                if (n.CachedCell == null)
                    continue;
                ItemView itemView = _view[n.CachedCell.Item];
                if (itemView == null) continue;
                _moves.Add(_move.Create(itemView.Item, position));
            }
            
            // With no moves, Mover is skipped and finishing runs at once.
            if (_moves.Count > 0)
            {
                new Mover(_moves)
		        	.UpdateView(() => OnMoveFinish(callback));
            }
            else
            {
                OnMoveFinish(callback);
            }
        }

        private void OnMoveFinish(Action callback)
        {
            foreach (Move move in _moves)
            {
                // Adds 50 to z for each moved item, pushing it back behind the others.
                _view[move.ItemModel].transform.localPosition += new Vector3(0, 0, 50);
            }

            int visualized = 0;

            if (_group.CachedChangedCell != null)
            {
                if (_group.CachedChangedCell.Item != null)
                {
                    var superable = _view[_group.CachedChangedCell.Item] as ISuperable;
                    if (superable != null)
                        superable.SetSuperType(superable.SuperType);
                }
                if (_group.CachedChangedCell.Bottom != null)
                    _view[_group.CachedChangedCell.Bottom].Explode();
            }
            foreach (DestroyNode node in _group.Nodes)
                _destroyer.VisualizeNodeDamage(node, () =>
                {
                    // The target is the full node count, including nodes that got no move.
                    if (++visualized == _group.Nodes.Count)
                        if (callback != null)
                            callback();
                }, 0.3f);
        }
    }
}
