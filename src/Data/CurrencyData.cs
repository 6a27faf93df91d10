/*
 * Saved coin balance, starting at 500; each set through Coins raises OnDataChange, even when the
 * value does not change.
 */
using System;
using UnityEngine;
using Mitaro.Obscuring;

namespace ValviNia.Data
{
    [PrefsData]
	public class CurrencyData : ICryptedPrefsData
	{
		#region Fields

		[PrefsField] private CryptedInt _coins = 500;

		public event Action OnDataChange; 

		#endregion

		#region Properties

		public int Coins
		{
			get { return _coins; }
			set
			{
				_coins = value;
				OnDataChange?.Invoke();
			}
		}

		#endregion
	}
}
