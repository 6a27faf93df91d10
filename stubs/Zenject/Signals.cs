// Stands in for Zenject's signals: Signal<TDerived> to Signal<P1, P2, P3, TDerived> with
// Listen/Unlisten/Fire, and BindSignal<P, TSignal>().To(handler).
using System;
using System.Collections.Generic;

namespace Zenject
{
	/// <summary>
	/// Each signal keeps its handlers in a list and fires over a copied array, so a handler may
	/// unlisten during Fire; SignalBinder unlistens when the container disposes.
	/// </summary>
	public abstract class SignalBase<THandler>
	{
		private readonly List<THandler> _handlers = new List<THandler>();

		public void Listen(THandler handler)
		{
			_handlers.Add(handler);
		}

		public void Unlisten(THandler handler)
		{
			_handlers.Remove(handler);
		}

		protected THandler[] Handlers => _handlers.ToArray();
	}

	public abstract class Signal<TDerived> : SignalBase<Action>
	{
		public void Fire()
		{
			foreach (var handler in Handlers)
				handler();
		}
	}

	public abstract class Signal<TParam1, TDerived> : SignalBase<Action<TParam1>>
	{
		public void Fire(TParam1 param1)
		{
			foreach (var handler in Handlers)
				handler(param1);
		}
	}

	public abstract class Signal<TParam1, TParam2, TParam3, TDerived> : SignalBase<Action<TParam1, TParam2, TParam3>>
	{
		public void Fire(TParam1 param1, TParam2 param2, TParam3 param3)
		{
			foreach (var handler in Handlers)
				handler(param1, param2, param3);
		}
	}

	// The handler listens from install until the container is disposed.
	public class SignalBinder<TParam1, TSignal> where TSignal : Signal<TParam1, TSignal>
	{
		private readonly DiContainer _container;

		internal SignalBinder(DiContainer container)
		{
			_container = container;
		}

		public void To(Action<TParam1> handler)
		{
			var signal = _container.Resolve<TSignal>();
			signal.Listen(handler);
			_container.Disposing += () => signal.Unlisten(handler);
		}
	}
}
