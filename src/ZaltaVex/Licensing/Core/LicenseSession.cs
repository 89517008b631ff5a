/*
 * Keeps a license limit and the capacity read from it when the limit is set. When SetLimit
 * replaces the limit, it raises Changed. Resolve passes the current limit, cast to LicenseContext,
 * to LicenseFactory.cbm together with a string from LicenseStrings. CollectionChangedArgs2 is a
 * separate mutable event argument carrying a change action and an element.
 */
using System;
using System.ComponentModel;
using System.Threading;

namespace ZaltaVex.Licensing.Core
{
	internal sealed partial class LicenseSession
	{
		/// <summary>
		/// Backing delegate for Changed. OnChanged reads it without a lock, so add and remove
		/// replace it only through compare-and-swap.
		/// </summary>
		internal EventHandler	ChangedHandler;

		internal int	LimitCapacity;

		static LicenseSession()
		{
			Bootstrapper.EnsureInitialized();
		}

		internal LicenseSession(LicenseLimit limit)
		{
			Bootstrapper.EnsureInitialized();
			CurrentLimit = limit;
			// Capacity is cached here instead of being asked of the limit on each read, so it
			// keeps the value GetCapacity returned until SetLimit runs again.
			LimitCapacity = limit.GetCapacity();
		}

		public event EventHandler Changed
		{
			add
			{
				EventHandler current = ChangedHandler;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler combined = (EventHandler)Delegate.Combine(previous, value);
					// If another thread replaced the handler after it was read, CompareExchange
					// returns that newer delegate and the loop retries with it, so concurrent
					// subscriptions are not lost.
					current = Interlocked.CompareExchange(ref ChangedHandler, combined, previous);
				}
				while (current != previous);
			}
			remove
			{
				EventHandler current = ChangedHandler;
				EventHandler previous;
				do
				{
					previous = current;
					EventHandler remaining = (EventHandler)Delegate.Remove(previous, value);
					current = Interlocked.CompareExchange(ref ChangedHandler, remaining, previous);
				}
				while (current != previous);
			}
		}

		private void OnChanged(EventArgs e)
		{
			// Taking a local copy first means that a handler removed on another thread after the
			// null check cannot leave a null delegate to invoke.
			EventHandler eventHandler = ChangedHandler;
			if (eventHandler != null)
			{
				eventHandler(this, e);
			}
		}

		public LicenseLimit Limit
		{
			get
			{
				return CurrentLimit;
			}
		}

		public int Capacity
		{
			get
			{
				return LimitCapacity;
			}
		}

		public int Version
		{
			get;
		}

		internal void SetLimit(LicenseLimit limit)
		{
			CurrentLimit = limit;
			LimitCapacity = limit.GetCapacity();
			OnChanged(EventArgs.Empty);
		}

		public LicenseRecord Resolve(object instance, Type type, LicenseOptions options)
		{
			return LicenseFactory.cbm((LicenseContext)CurrentLimit, LicenseStrings.GetString(649), instance, type, options, (LicenseCallback)null);
		}
	}

	internal class CollectionChangedArgs2 : EventArgs
	{
		internal object	ElementValue;

		internal CollectionChangeAction	ChangeAction;

		static CollectionChangedArgs2()
		{
			Bootstrapper.EnsureInitialized();
		}

		public CollectionChangedArgs2()
		{
			Bootstrapper.EnsureInitialized();
		}

		public CollectionChangedArgs2(CollectionChangeAction action, object element)
		{
			Bootstrapper.EnsureInitialized();
			ElementValue = element;
			ChangeAction = action;
		}

		public object Element
		{
			get
			{
				return ElementValue;
			}
			set
			{
				ElementValue = value;
			}
		}

		public CollectionChangeAction Action
		{
			get
			{
				return ChangeAction;
			}
			set
			{
				ChangeAction = value;
			}
		}
	}
}
