/*
 * Static access to the player's stored resources. The injected constructor copies its dependencies
 * into static fields, so the static methods work only after one instance is built. Get reads a
 * count, AddModel and SetModel change it and write the owning data holder, and ShowView shows the
 * reward popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ValviNia.Data;
using ValviNia.Game.Signals;
using ValviNia.Sprites;
using ValviNia.UI.Windows;
using Mitaro.Obscuring;
using UnityEngine;
using UnityEngine.UI;

namespace ValviNia
{
	public class Resource
	{
		[ProvideSprite]
		public enum Type
		{
			Error = -1,
			Coins,
			Lives,
			Pin,
			Blender,
			Turner,
			Spin,
			Moves
		}

		private static CryptedDataHolder<BoostersData> _boosters;
		private static CryptedDataHolder<LivesData> _lives;
		private static CryptedDataHolder<CurrencyData> _currency;

		private static RewardPopup _popup;
		private static AddMoves _addMoves;
		private static CryptedDataHolder<WheelData> _wheelData;

		public Resource(RewardPopup popup, CryptedDataHolder<LivesData> lives, CryptedDataHolder<BoostersData> boosters, CryptedDataHolder<CurrencyData> currency, CryptedDataHolder<WheelData> wheelData, AddMoves addMoves)
		{
			_addMoves = addMoves;
			_popup = popup;
			_lives = lives;
			_boosters = boosters;
			_currency = currency;
			_wheelData = wheelData;
		}
		

		public static float Get(List<Type> types)
		{
			// Sums the counts of all listed types; for example, Coins 120 plus Lives 3 gives 123.
			// An empty list makes Aggregate throw InvalidOperationException.
			return types.Select(Get).Aggregate((result, x) => result + x);
		}

		public static float Get(Type type)
		{
			switch (type)
			{
				case Type.Coins:
					// Before the constructor runs these holders are null, so the count reads as 0.
					// Moves and Error have no stored count and also return 0.
					return _currency == null ? 0 : _currency.Data.Coins;
				case Type.Lives:
					return _lives == null ? 0 : _lives.Data.Lives;
				case Type.Pin:
					return _boosters == null ? 0 : _boosters.Data.Pin;
				case Type.Blender:
					return _boosters == null ? 0 : _boosters.Data.Blender;
				case Type.Turner:
					return _boosters == null ? 0 : _boosters.Data.Turner;
				case Type.Spin:
					return _wheelData == null ? 0 : _wheelData.Data.Spins;
				default:
					return 0;
			}
		}

		public static void AddModel(Type type, float amount)
		{
			switch (type)
			{
				case Type.Coins:
					// The float is cast to int, which truncates toward zero: 2.7 adds 2 and -1.5
					// adds -1. Each case writes only the holder it changed.
					_currency.Data.Coins += (int)amount;
					_currency.Write();
					break;
				case Type.Lives:
					_lives.Data.Lives += (int)amount;
					_lives.Write();
					break;
				case Type.Pin:
					_boosters.Data.Pin += (int)amount;
					_boosters.Write();
					break;
				case Type.Blender:
					_boosters.Data.Blender += (int)amount;
					_boosters.Write();
					break;
				case Type.Turner:
					_boosters.Data.Turner += (int)amount;
					_boosters.Write();
					break;
				case Type.Spin:
					_wheelData.Data.Spins += (int)amount;
					_wheelData.Write();
					break;
				case Type.Moves:
					// Moves is not stored; it fires AddMoves with 15, whatever the amount.
					_addMoves.Fire(15);
					break;
				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		public static void SetModel(Type type, float amount)
		{
			// Negative targets are ignored. Unlike AddModel there is no Moves case here, so Moves
			// throws.
			if (amount < 0) return;

			switch (type)
			{
				case Type.Coins:
					_currency.Data.Coins = (int)amount;
					_currency.Write();
					break;
				case Type.Lives:
					_lives.Data.Lives = (int)amount;
					_lives.Write();
					break;
				case Type.Pin:
					_boosters.Data.Pin = (int)amount;
					_boosters.Write();
					break;
				case Type.Blender:
					_boosters.Data.Blender = (int)amount;
					_boosters.Write();
					break;
				case Type.Turner:
					_boosters.Data.Turner = (int)amount;
					_boosters.Write();
					break;
				case Type.Spin:
					_wheelData.Data.Spins = (int)amount;
					_wheelData.Write();
					break;
				default:
					throw new ArgumentOutOfRangeException("type", type, null);
			}
		}

		public static void ShowView(Type type, int amount, Action callback = null)
		{
			_popup.SetResource(type).SetAmount(amount).OnComplete(callback).Show();
		}
	}
}
