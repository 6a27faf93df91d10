// Stands in for Zenject's injection attributes and ModestTree's Type.DerivesFrom.
using System;

namespace Zenject
{
	public abstract class InjectAttributeBase : Attribute
	{
		public object Id { get; set; }
	}

	[AttributeUsage(AttributeTargets.Constructor | AttributeTargets.Method | AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectAttribute : InjectAttributeBase
	{
	}

	[AttributeUsage(AttributeTargets.Parameter | AttributeTargets.Field | AttributeTargets.Property)]
	public class InjectOptionalAttribute : InjectAttributeBase
	{
	}
}

namespace ModestTree
{
	public static class TypeExtensions
	{
		public static bool DerivesFrom(this Type a, Type b)
		{
			return a != b && b.IsAssignableFrom(a);
		}
	}
}
