/*
 * Game room. Init sets Data.Data.TimeBetweenFlushes to 2. Exit asks for confirmation, then shows
 * the level-finish window, and the rate window when it is due, before leaving. Dispose takes one
 * life.
 */
using System;
using ValviNia.UI.Windows;
using ValviNia.UI.Windows.Rate;

namespace ValviNia.Rooms
{
	public class GameRoom : Room
	{
		public override void Init(Action callback = null)
		{
			base.Init(callback);

			Data.Data.TimeBetweenFlushes = 2f;
		}

		public override void Exit(Action<bool> callback)
		{
			WindowsManager.Open<LevelExitWindow>().OnClose(accept =>
			{
				if (accept)
				{
					// Read before the finish window opens, so the value at the moment of
					// confirming decides whether the rate window follows.
					var levelForRate = RateWindow.Helper.LevelHighEnough;
					WindowsManager.Open<FinishLevelWindow>(new FinishLevelWindow.Parameters {Reason = FinishLevelWindow.Reason.Exit}).OnClose(finishAccept =>
					{
						if (levelForRate)
						{
							RateWindow.Helper.ShowWindow(() =>
							{
								FireExitCallback(true, callback);
							});
						}
						else
						{
							FireExitCallback(true, callback);
						}
						
					});
				}
				else
				{
					FireExitCallback(false, callback);
				}
			});
		}

		public override void Dispose(Action callback)
		{
			Resource.AddModel(Resource.Type.Lives, -1);

			base.Dispose(callback);
		}

		private void FireExitCallback(bool accept, Action<bool> callback)
		{
			if (accept)
			{
				ExitRoom.Fire(() =>
				{
					if (callback != null) callback(true);
				});
			}
			else
			{
				if (callback != null) callback(false);
			}
		}
	}
}
