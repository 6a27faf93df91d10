/*
 * Room that reports a wheel view to analytics after the base Init and defers leaving to the
 * ExitRoom signal, approving the exit once that signal's handler runs the passed action.
 */
namespace ValviNia.Rooms
{
    using System;
    using ValviNia.Analytics;
    using ValviNia.Rooms.Signals;

    public class WheelRoom : Room
    {
        public override void Init(Action callback = null)
        {
            base.Init(callback);
            Events.WheelView();
        }

        public override void Exit(Action<bool> callback)
        {
            ExitRoom.Fire(() => callback?.Invoke(true));
        }
    }
}
