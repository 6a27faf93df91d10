/*
 * Cheat button that damages every cell of the field in one operation.
 */
using System.Collections.Generic;
using ValviNia.Game;
using ValviNia.Game.Destructions;
using ValviNia.Game.Field;
using ValviNia.Game.Operations;
using UnityEngine;
using UnityEngine.UI;
using Zenject;
using DamageOperation = ValviNia.Game.Operations.DamageOperation;

namespace ValviNia.Cheats
{
    public class CollapseButton : MonoBehaviour
    {
        [Inject] private Button _button;
        [Inject] private Operator _operator;
        [Inject] private GroupMaker _groupMaker;
        [Inject] private Field _field;
        [Inject] private Hint _hint;

        private void OnEnable()
        {
            _button.onClick.AddListener(OnClick);
        }

        private void OnDisable()
        {
            _button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Stops the hint, puts all cells into a single destroy group, and applies a damage
        /// operation to the model only; VisualizeAll then plays the changes on the view, so the
        /// model is updated before the view is asked to catch up.
        /// </summary>
        private void OnClick()
        {
            _hint.Stop();
            _operator.GetFactory<DamageOperation.Factory>().Create(new List<DestroyGroup>() {_groupMaker.NewGroup(_field.GetAllCells())}).UpdateModel();
            _operator.VisualizeAll();
        }
    }
}
