using System;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
	/// <summary>
	/// Experience points and level, starting at level 1 with no points. The Points and Level
	/// setters raise PointsChanged and LevelChanged with the new value.
	/// </summary>
	[PrefsData]
	public class ProgressData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] private CryptedInt _points = 0;
		[PrefsField] private CryptedInt _level = 1;

		[PrefsField] public CryptedInt PreviousLevel = 1;
		[PrefsField] public int PreviousScore;
		[PrefsField] public CryptedInt ClassicTopScore;
		[PrefsField] public int TimeTrialTopScore;

		public event Action<int> PointsChanged;
		public event Action<int> LevelChanged;

		#endregion

		#region Properties

		public int Points
		{
			get { return _points; }
			set
			{
				_points = value;
				PointsChanged?.Invoke(value);
			}
		}

		public CryptedInt Level
		{
			get { return _level; }
			set
			{
				_level = value;
				LevelChanged?.Invoke(value);
			}
		}

		#endregion
	}
}
