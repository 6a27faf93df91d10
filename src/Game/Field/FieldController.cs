/*
 * Drives play on the board: pointer signals pick and swap items, field-state signals queue damage
 * or shuffle operations on the Operator, and the win and loss detectors start the end-of-level
 * flows. Operations change the model through UpdateModel and are shown later by VisualizeAll.
 * OnVisualizationComplete then either runs a pending loss or restarts the hint. Shared state is
 * the selected item plus the _win and _loose flags, which hold a win or loss reported while the
 * operator is busy until a later callback handles it. Initialize subscribes every handler and
 * Dispose removes the same set.
 */
using ValviNia.Achievements;
using ValviNia.Extensions;
using ValviNia.Game.Combinations;
using ValviNia.Game.Counters;
using ValviNia.Game.Destructions;
using ValviNia.Game.Items.Model;
using ValviNia.Game.Items.View;
using ValviNia.Game.Operations;
using ValviNia.Game.Signals;
using ValviNia.Rooms;
using ValviNia.Rooms.Signals;
using ValviNia.Signals;
using ValviNia.Tools;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Rate;
using ValviNia.UI.Windows.Shop;
using System;
using System.Linq;
using ValviNia.SoundFX;
using Zenject;

namespace ValviNia.Game.Field
{
    public class FieldController : IFieldController, ILateInitializable, IAfterMoveInitializable
    {
        private readonly SelectableItemMouseEnter _selectableMouseEnter;
        private readonly SelectableItemMouseDown _selectableMouseDown;
        private readonly ILooseDetector _looseDetector;
        private readonly NewFieldState _newFieldState;
        private readonly SwapComplete _swapComplete;
        private readonly IWinDetector _winDetector;
        private readonly MovesFinder _movesFinder;
        private readonly ViewDamaged _viewDamaged;
        private readonly ViewsStable _viewsStable;
        private readonly GuiDrawer _drawer;
        private readonly Combinator _combinator;
        private readonly GroupMaker _groupMaker;
        private readonly MovesCounter _moves;
        private readonly Field.View _fieldView;
        private readonly AchievementsWatcher _gameAchievementsWatcher;
        private readonly ExitRoom _exitRoom;
        private readonly Operator _operator;
        private readonly Field _field;
        private readonly Hint _hint;
        private readonly GameOver _gameOver;
        private readonly GameStart _gameStart;
        /// <summary>
        /// The item picked first, or null when nothing is selected; cleared by SelectNew and
        /// ResetSelectedItems.
        /// </summary>
        private Item _firstSelectedItem;
        /// <summary>
        /// Set only when a swap starts and cleared again in ResetSelectedItems.
        /// </summary>
        private Item _secondSelectedItem;
        /// <summary>
        /// A loss waiting for LooseSequence; it is set only while no win is pending.
        /// </summary>
        private bool _loose;
        /// <summary>
        /// A win waiting for WinSequence, checked again in OnFieldChanged.
        /// </summary>
        private bool _win;

        public FieldController(SelectableItemMouseDown selectableMouseDown, Operator @operator,
            SwapComplete swapComplete, SelectableItemMouseEnter selectableMouseEnter, IWinDetector winDetector,
            Combinator combinator, NewFieldState newFieldState, MovesFinder movesFinder, Field field,
            GroupMaker groupMaker, ILooseDetector looseDetector, Hint hint, ExitRoom exitRoom, Field.View fieldView,
            ViewDamaged viewDamaged, GuiDrawer drawer, MovesCounter moves, GameOver gameOver,
            AchievementsWatcher gameAchievementsWatcher, ViewsStable viewsStable, GameStart gameStart)
        {
            _selectableMouseDown = selectableMouseDown;
            _operator = @operator;
            _swapComplete = swapComplete;
            _selectableMouseEnter = selectableMouseEnter;
            _winDetector = winDetector;
            _combinator = combinator;
            _newFieldState = newFieldState;
            _movesFinder = movesFinder;
            _field = field;
            _groupMaker = groupMaker;
            _looseDetector = looseDetector;
            _hint = hint;
            _exitRoom = exitRoom;
            _fieldView = fieldView;
            _viewDamaged = viewDamaged;
            _drawer = drawer;
            _moves = moves;
            _gameOver = gameOver;
            _gameAchievementsWatcher = gameAchievementsWatcher;
            _viewsStable = viewsStable;
            _gameStart = gameStart;
        }

        public void Initialize()
        {
            _selectableMouseDown.Listen(OnSelectableItemMouseDown);
            _selectableMouseEnter.Listen(OnSelectableItemMouseEnter);
            _swapComplete.Listen(OnSwapComplete);
            _newFieldState.Listen(OnFieldChanged);
            _winDetector.OnWin += OnWin;
            _looseDetector.OnLoose += OnLoose;
            _operator.OnVisualizationComplete += OnVisualizationComplete;
            _exitRoom.Listen(OnExitRoom);
            _viewDamaged.Listen(OnViewDamaged);
        }

        public void Dispose()
        {
            _selectableMouseDown.Unlisten(OnSelectableItemMouseDown);
            _selectableMouseEnter.Unlisten(OnSelectableItemMouseEnter);
            _swapComplete.Unlisten(OnSwapComplete);
            _newFieldState.Unlisten(OnFieldChanged);
            _winDetector.OnWin -= OnWin;
            _looseDetector.OnLoose -= OnLoose;
            _operator.OnVisualizationComplete -= OnVisualizationComplete;
            _exitRoom.Unlisten(OnExitRoom);
            _viewDamaged.Unlisten(OnViewDamaged);
        }

        public void AfterMoveInitialize()
        {
            // The generated model is not visualized through the operator here; GenerateView builds
            // its views directly before GameStart fires.
            var generateOperation = ExecuteFieldGeneration(false);
            generateOperation.GenerateView();
            
            _gameStart.Fire();
        }

        public void LateInitialize()
        {
            _gameAchievementsWatcher.ReportLevelStart();
            _operator.VisualizeAll();
        }
        
        private void OnViewDamaged(int score)
        {
            // The score is ignored; each damaged view only plays the match sound.
            Sounds.MatchSound.Play();
        }

        private void OnExitRoom(Action callback)
        {
            _gameOver.Fire();
            // The handler removes itself, so it runs once, when the clear has been shown.
            Action onComplete = null;
            onComplete = () =>
            {
                _operator.OnVisualizationComplete -= onComplete;
                if (callback != null) callback();
            };
            // Subscribed before ClearField, which calls VisualizeAll, so the completion of that
            // visualization is caught; the class's own OnVisualizationComplete also runs for it.
            _operator.OnVisualizationComplete += onComplete;
            ClearField();
        }

        private void ClearField(Action callback = null)
        {
            // The optional callback is passed to the clear operation's OnViewComplete; WinSequence
            // uses it to generate the next field.
            _operator.GetFactory<ClearFieldOperation.Factory>().Create().OnViewComplete(callback).UpdateModel();
            _operator.VisualizeAll();
        }

        private void OnVisualizationComplete()
        {
            Sounds.MatchSound.ResetSimple();

            // A loss reported while operations were still being shown is handled here once they
            // finish; otherwise the hint restarts.
            if (_loose)
            {
                LooseSequence();
            }
            else
            {
                StartHint();
            }
        }

        private void StartHint(float delay = 4)
        {
            // No hint once a win or loss is pending; moves are searched afresh on each call, so
            // the hint reflects the current board.
            if (_win || _loose) return;
            _hint.Start(_movesFinder.Find(), delay);
        }

        private void StopHint()
        {
            _hint.Stop();
        }

        private void OnLoose()
        {
            // A loss that arrives after a win has been recorded is ignored.
            _loose = !_win;

            // With nothing queued the loss runs at once; otherwise OnVisualizationComplete runs it
            // later.
            if (_operator.Empty)
                LooseSequence();
        }

        private void OnWin()
        {
            // Compares with a tolerance, so Bingo unlocks when the move counter is zero at the
            // moment of winning.
            if (Math.Abs(_moves.Amount) < .1f)
            {
                AchievementsManager.Unlock(Achievement.Kind.Bingo);
            }

            _win = true;

            // If operations are queued, WinSequence waits for OnFieldChanged, which checks _win
            // once no simple combinations remain.
            if (_operator.Empty)
                WinSequence();

            _gameAchievementsWatcher.ReportLevelWin();
        }

        private void OnFieldChanged()
        {
            // Decides the next step after each field change, in order of priority: simple
            // combinations are damaged; otherwise a pending win continues WinSequence; otherwise,
            // unless a loss is pending, a board without moves is shuffled.
            var container = _combinator.FindSimpleCombinations();
            if (!container.IsEmpty())
            {
                _operator.GetFactory<DamageOperation.Factory>()
                    .Create(_groupMaker.DivideIntoGroups(container)).UpdateModel();
            }
            else if (_win)
            {
                WinSequence();
            }
            else if (!_loose)
            {
                var moves = _movesFinder.Find();
                // A null or empty list from MovesFinder triggers the shuffle; ViewsStable fires
                // either way.
                if (moves == null || moves.Count <= 0)
                {
                    _operator.GetFactory<ShuffleOperation.Factory>()
                        .Create().UpdateModel();
                }
                _viewsStable.Fire();
            }
        }

        private void WinSequence()
        {
            // Remaining super items are damaged first; the next OnFieldChanged with _win still set
            // calls this again. Only when none remain does the level restart with the multiplier
            // raised.
            var container = _combinator.FindAllSuperItems();
            if (!container.IsEmpty())
            {
                _operator.GetFactory<DamageOperation.Factory>()
                    .Create(_groupMaker.DivideIntoGroups(container)).UpdateModel();
            }
            else
            {
                // Both flags drop before clearing, so later OnFieldChanged and
                // OnVisualizationComplete calls do not start an end sequence again.
                _loose = false;
                _win = false;
                // The new field is generated in the clear operation's view-complete callback, so
                // it follows the clear.
                ClearField(() => ExecuteFieldGeneration());
                GameParameters.Multiplier++;
                var drawer = _drawer.Draw("Multiplier = " + GameParameters.Multiplier);
                drawer.DestroyAfter(5);
                _viewsStable.Fire();
            }
        }

        private void LooseSequence()
        {
            // Flags are reset first, so later visualization completions neither rerun this
            // sequence nor keep blocking the hint.
            _loose = false;
            _win = false;
            if (GameParameters.Mode == GameMode.Classic)
            {
                var window = WindowsManager.Open<BuyMovesWindow>();
                // Only a close without a purchase ends the level; after a purchase nothing more is
                // done here.
                window.OnClose(bought =>
                {
                    if (!bought)
                    {
                        ExitOnLoose();
                    }
                });
            }
            else
            {
                ExitOnLoose();
            }
        }

        private void ExitOnLoose()
        {
            // ThatWasClose unlocks when exactly one cell still holds a bottom.
            if (_field.GetAllCells().Count(cell => cell.Bottom != null) == 1)
                AchievementsManager.Unlock(Achievement.Kind.ThatWasClose);
            _gameOver.Fire();
            ClearField();
            // Read before the finish window opens, then used when it closes to decide whether the
            // rate window is shown before going to the Menu room.
            var levelForRate = RateWindow.Helper.LevelHighEnough;
            var window = WindowsManager.Open<FinishLevelWindow>(new FinishLevelWindow.Parameters
            {
                Reason = FinishLevelWindow.Reason.Lose
            });
            window.OnClose(accept =>
            {
                if (levelForRate)
                {
                    RateWindow.Helper.ShowWindow(() => RoomManager.GoTo("Menu"));
                }
                else
                {
                    RoomManager.GoTo("Menu");
                }
            });
        }

        private GenerateFieldOperation ExecuteFieldGeneration(bool visualize = true)
        {
            var operation = _operator.GetFactory<GenerateFieldOperation.Factory>().Create();
            operation.UpdateModel();
            
            if (visualize)
                _operator.VisualizeAll();

            return operation;
        }

        private void OnSelectableItemMouseEnter(Item item)
        {
            // Hovering is ignored while visualizing, with no selection, or over the selected item
            // itself.
            if (_operator.Visualizing)
                return;
            
            if (_firstSelectedItem == null || _firstSelectedItem == item)
                return;

            // Dragging onto a neighbour acts as a click on it, which starts a swap; dragging
            // elsewhere moves the selection to the hovered item without highlighting its view.
            if (_firstSelectedItem.Position.IsNearby(item.Position))
            {
                OnSelectableItemMouseDown(item);
            }
            else
            {
                var selectable = _fieldView[_firstSelectedItem] as ISelectable;
                if (selectable != null)
                    selectable.Select(false);
                _firstSelectedItem = item;
            }
        }

        private void OnSwapComplete(CombinationsContainer container)
        {
            if (container.IsEmpty())
            {
                // Failed swaps increment the DoesntWorkLikeThat count and a successful one resets
                // it, so the count tracks consecutive failures.
                AchievementsManager.Increment(Achievement.Kind.DoesntWorkLikeThat, 1);
                Sounds.Play(Track.Name.SwapFail);
                ResetSelectedItems();
            }
            else
            {
                AchievementsManager.Reset(Achievement.Kind.DoesntWorkLikeThat);
                Sounds.Play(Track.Name.SwapSuccess);
                ResetSelectedItems();
                // The swap's combinations are split into groups and damaged; both branches clear
                // the selection first, so the next click starts a fresh pick.
                _operator.GetFactory<DamageOperation.Factory>()
                    .Create(_groupMaker.DivideIntoGroups(container)).UpdateModel();
            }
          
        }

        private void ResetSelectedItems()
        {
            _firstSelectedItem = null;
            _secondSelectedItem = null;
        }

        private void OnSelectableItemMouseDown(Item item)
        {
            if (_operator.Visualizing)
                return;
            
            // Four cases: with nothing selected the item is selected and the hint stops; the same
            // item again deselects it and restarts the hint; a neighbour starts a swap; any other
            // item becomes the new selection.
            if (_firstSelectedItem == null)
            {
                Sounds.Play(Track.Name.ItemClick);
                SelectNew(item);
                StopHint();
            }
            else if (_firstSelectedItem == item)
            {
                SelectNew();
                StartHint();
            }
            else if (_firstSelectedItem.Position.IsNearby(item.Position))
            {
                // Removes the highlight but keeps the first item selected until OnSwapComplete
                // resets it.
                SelectNew(_firstSelectedItem, false);
                _secondSelectedItem = item;
                // The new item is passed before the first one.
                _operator.GetFactory<SwapOperation.Factory>().Create(_secondSelectedItem, _firstSelectedItem, false).UpdateModel();
                _operator.VisualizeAll();
            }
            else
            {
                Sounds.Play(Track.Name.ItemClick);
                SelectNew(item);
            }
        }

        private void SelectNew(Item item = null, bool active = true)
        {
            // Any previous highlight is removed before the new one, so this method leaves at most
            // one view selected.
            if (_firstSelectedItem != null)
            {
                var selectable = _fieldView[_firstSelectedItem] as ISelectable;
                if (selectable != null) selectable.Select(false);
                _firstSelectedItem = null;
            }

            // Called with no item, it only clears the selection.
            if (item == null)
                return;

            var newSelectable = _fieldView[item] as ISelectable;
            if (newSelectable != null) newSelectable.Select(active);
            _firstSelectedItem = item;
        }
    }
}
