namespace ValviNia.Rooms
{
    using ValviNia.Analytics;
    using ValviNia.Rooms.Signals;

    public class WheelRoom : Room
    {
        public override void Init(System.Action callback = null)
        {
            base.Init(callback);
            Events.WheelView();
        }

        /// <summary>
        /// Always accepts the exit, but only after ExitRoom listeners invoke the passed callback.
        /// </summary>
        public override void Exit(System.Action<bool> callback)
        {
            ExitRoom.Fire(() => callback?.Invoke(true));
        }
    }
}
