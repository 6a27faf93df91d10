/*
 * Plays destruction visuals for the groups and nodes GroupMaker builds, once the model has been
 * damaged. A group is handed to a damage pattern chosen by its GroupType. A node with a nested
 * group is shown as that group; otherwise its cached cell's items are found in the field view and
 * exploded. The caller's callback runs when the visual finishes.
 */
using System;
using ValviNia.Game.Destructions.Patterns;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using Zenject;

namespace ValviNia.Game.Destructions
{
    public class Destroyer
    {
        private readonly IInstantiator _instantiator;
        private readonly Field.Field.View _view;

        public Destroyer(
            IInstantiator instantiator,
            Field.Field.View view)
        {
            _instantiator = instantiator;
            _view = view;
        }

        public void VisualizeGroupDamage(DestroyGroup group, Action callback)
        {
            GetPattern(group.Type).Run(group, () =>
            {
                if (callback != null) callback();
                var cachedCell = group.CachedChangedCell;
                // Only groups that changed a super type have a CachedChangedCell. Its Bottom item
                // is asked to release after the caller's callback has run.
                if (cachedCell != null && cachedCell.Bottom != null) cachedCell.Bottom.RequestRelease();
            });
        }

        public void VisualizeNodeDamage(DestroyNode node, Action callback, float breakAnimationOn = 0.3f)
        {
            if (node.Group != null)
            {
                VisualizeGroupDamage(node.Group, callback);
                return;
            }

            // Reads the copy made in DestroyNode.Damage, so node damage must run before this call,
            // otherwise CachedCell is null. The live cell may already hold other items.
            var cellItemView = node.CachedCell.Bottom != null ? _view[node.CachedCell.Bottom] : null;
            var itemView = _view[node.CachedCell.Item];

            // The bottom item explodes with no callback; only the main item's explosion signals
            // completion.
            if (cellItemView != null) cellItemView.Explode(null, -1f);

            // With no view for the item, the callback runs at once so the caller is not left
            // waiting.
            if (itemView == null)
            {
                if (callback != null) callback();
                return;
            }

            itemView.Explode(() =>
            { 
                if (callback != null) callback();
            }, breakAnimationOn);
        }

        private IDamagePattern GetPattern(GroupType type)
        {
            switch (type)
            {
                case GroupType.Simple:
                    // Each call builds a new pattern through the container, which injects its
                    // dependencies. An unknown type throws.
                    return _instantiator.Instantiate<SimplePattern>();
                case GroupType.Sequential:
                    return _instantiator.Instantiate<SequentialPattern>();
                case GroupType.MoveToCenter:
                    return _instantiator.Instantiate<MoveToCenterPattern>();
                case GroupType.HorizontalFromCenter:
                    return _instantiator.Instantiate<HorizontalFromCenterPattern>();
                case GroupType.VerticalFromCenter:
                    return _instantiator.Instantiate<VerticalFromCenterPattern>();
                case GroupType.SquareFromCenter:
                    return _instantiator.Instantiate<SquareFromCenterPattern>();
                case GroupType.VerticalRoll:
                    return _instantiator.Instantiate<VerticalRollPattern>();
                case GroupType.SuperLong:
                    return _instantiator.Instantiate<SuperLongPattern>();
                default:
                    throw new ArgumentOutOfRangeException("type", type, null);
            }
        }
    }
}
