/*
 * Store entry read from JSON; the type string must name a Type member, or Enum.Parse throws.
 */
using System;
using OnePF;

namespace ValviNia.IAPs
{
	public class ItemStore
	{
		public enum Type
		{
			Google,
			Ios,
			Yandex
		}

		public Type Store;
		public string PublicKey;

		public void ReadFromJson(JSON jsonObject)
		{
			var type = jsonObject.ToString("type");
			Store = (Type)(Enum.Parse(typeof (Type), type));
			PublicKey = jsonObject.ToString("key");
		}
	}
}
