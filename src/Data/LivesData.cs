using System;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
	/// <summary>
	/// Lives start full. Timer is when the running life cooldown began: a gained life or a loss
	/// from full restarts it.
	/// </summary>
	[PrefsData]
	public class LivesData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] private CryptedInt _lives = Constants.MAX_LIVES;

		[PrefsField] public DateTime Timer;

		public event Action OnLivesChange;

		#endregion

		#region Properties

		public int Lives
		{
			get { return _lives; }
			set
			{
				if (value > _lives || _lives >= Constants.MAX_LIVES)
				{
					Timer = DateTime.UtcNow;
				}
				_lives = value;
				OnLivesChange?.Invoke();
			}
		}

		#endregion
	}
}
