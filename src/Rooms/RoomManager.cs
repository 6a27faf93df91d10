/*
 * Moves the camera between rooms one at a time and runs each room's load and init hooks in a fixed
 * order. All state is static, so GoTo, Exit and Current work from anywhere once the constructor
 * and Construct have filled the fields. A move blocks input, shows the loading indicator, hides
 * the settings window, disposes the current room, loads the target and slides the camera. On
 * arrival it waits for loading, runs the after-move hooks, inits the room, then unblocks, reopens
 * settings, fires RoomChanged and runs the late hooks. Escape calls Exit unless a move, a window
 * or a tutorial is active.
 */
namespace ValviNia.Rooms
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using ValviNia.Analytics;
    using ValviNia.Extensions;
    using ValviNia.Rooms.Signals;
    using ValviNia.Signals;
    using ValviNia.Tutorials;
    using ValviNia.UI.Windows;
    using ValviNia.UI.Windows.Settings;
    using DG.Tweening;
    using UnityEngine;
    using Zenject;

    public class RoomManager : IInitializable, IDisposable
    {
        private readonly KeyPressed _keyPressed;
        /// <summary>
        /// Set to true once a named room is entered through GoTo; nothing in this class sets it
        /// back to false.
        /// </summary>
        public static bool LeftMenu = false;

        public RoomManager(KeyPressed keyPressed, [Inject(Id = "LoadingIndicator")] Transform loadingIndicator, RoomChanged roomChanged, Room[] rooms, Camera camera, [Inject(Id = "Blocker")] GameObject blocker, RoomIsChanging
            roomIsChanging)
        {
            _keyPressed = keyPressed;
            _rooms = rooms;
            _camera = camera;
            _blocker = blocker;
            _roomChanged = roomChanged;
            _roomIsChanging = roomIsChanging;
            _loadingIndicator = loadingIndicator;
            // Falls back to the first room when none is flagged Default; First throws on an empty
            // array, so at least one room must be injected.
            _defaultRoom = _rooms.FirstOrDefault(s => s.Default) ?? _rooms.First();
        }

        public static string Current
        {
            get
            {
                if (_currentRoom != null)
                {
                    return _currentRoom.name;
                }

                // Until the first move completes, this reports the default room's name, which is
                // the room being entered at startup.
                return _defaultRoom != null ? _defaultRoom.name : string.Empty;
            }
        }

        public static void GoTo(string name)
        {
            // Matches the Unity object name exactly; an unknown name does nothing and leaves
            // LeftMenu unchanged.
            var targetRoom = _rooms.FirstOrDefault(s => s.name == name);

            if (targetRoom == null)
            {
                return;
            }

            MoveTo(targetRoom);
            LeftMenu = true;
        }

        public static void Exit()
        {
            // Needs a completed move, because _currentRoom stays null until the first
            // OnMoveComplete. The room decides whether leaving is allowed, and the camera heads
            // back to the default room only on acceptance.
            _currentRoom.Exit(accept =>
            {
                if (!accept)
                {
                    return;
                }

                MoveTo(_defaultRoom);
            });
        }

        public void Initialize()
        {
            _keyPressed.Listen(OnKeyPressed);
            MoveTo(_defaultRoom);

            Events.AppStart();
        }

        public void Dispose()
        {
            _keyPressed.Unlisten(OnKeyPressed);
        }

        private static void MoveTo(Room room)
        {
            _blocker.SetActive(true);
            _moving = true;
            // The indicator sits at the target room's x times 100; for example, a room at x = 3
            // puts it at local x = 300.
            _loadingIndicator.localPosition = new Vector3(room.Position.x * 100f, 0f, 0f);
            _loadingIndicator.gameObject.SetActive(true);
            // The old room is disposed only after the settings window has hidden, and the new room
            // loads only after that disposal calls back.
            _settingsWindow.Hide(() => DisposeCurrent(() => MoveCamera(room)));
        }

        private static void MoveCamera(Room room)
        {
            room.Load();
            // Loading starts before the two-second camera slide, so the two can overlap.
            _camera.transform.DOLocalMoveX(room.Position.x, 2f).SetEase(Ease.InOutSine).OnComplete(() => OnMoveComplete(room));
        }

        private static void DisposeCurrent(Action callback)
        {
            if (_currentRoom == null)
            {
                callback?.Invoke();
                return;
            }

            _currentRoom.Dispose(() => callback?.Invoke());
        }

        private static void OnMoveComplete(Room room)
        {
            _currentRoom = room;
            _moving = false;

            // If loading finished during the slide, it finishes now; otherwise it waits for the
            // room's OnLoaded event.
            if (_currentRoom.Loaded)
            {
                FinishLoading();
            }
            else
            {
                _currentRoom.OnLoaded += FinishLoading;
            }
        }

        private static void FinishLoading()
        {
            // The after-move hooks run before the room's Init, and the late hooks run only inside
            // Init's callback.
            _afterMoveInitializables.ForEach(afterMoveInitializable => { afterMoveInitializable.AfterMoveInitialize(); });
            _loadingIndicator.gameObject.SetActive(false);

            _currentRoom.Init(
                () =>
                {
                    _blocker.SetActive(false);
                    _settingsWindow.Open();
                    _roomChanged.Fire(_currentRoom.name);
                    _lateInitializables.ForEach(lateInitializable => { lateInitializable.LateInitialize(); });
                });
        }

        private void OnKeyPressed(KeyCode key)
        {
            if (key != KeyCode.Escape)
            {
                return;
            }

            // Escape is ignored during a move, while any window is open, and while a tutorial is
            // active.
            if (_moving)
            {
                return;
            }

            if (WindowsManager.AnyOpened)
            {
                return;
            }
            
            if (Tutorial.Any)
            {
                return;
            }

            Exit();
        }

        /// <summary>
        /// Zenject calls this after construction and before Initialize. MoveTo needs
        /// _settingsWindow and FinishLoading needs the hook lists, so both depend on this having
        /// run.
        /// </summary>
        [Inject]
        private void Construct(SettingsWindow settingsWindow, List<ILateInitializable> lateInitializables, List<IAfterMoveInitializable> afterMoveInitializables)
        {
            _lateInitializables = lateInitializables;
            _afterMoveInitializables = afterMoveInitializables;
            _settingsWindow = settingsWindow;
        }

        /// <summary>
        /// These static fields are shared by every instance; the most recently constructed manager
        /// overwrites them.
        /// </summary>
        private static Room _currentRoom;
        private static Room _defaultRoom;
        private static Transform _loadingIndicator;
        private static RoomChanged _roomChanged;
        private static RoomIsChanging _roomIsChanging;
        private static GameObject _blocker;
        private static bool _moving;
        private static Camera _camera;
        private static Room[] _rooms;
        private static List<IAfterMoveInitializable> _afterMoveInitializables;
        private static List<ILateInitializable> _lateInitializables;
        private static SettingsWindow _settingsWindow;
    }
}
