/*
 * Keeps one process-wide stack of event handlers and runs them when the application domain unloads
 * or the process exits. The static constructor builds the single instance, whose private
 * constructor hooks both events. AddHandler pushes handlers and SingletonDomainUnload walks them,
 * both under one shared static lock. A serializable exception type with no members of its own is
 * also declared.
 */
namespace Support
{
	using System;
	using System.Collections;
	using System.Runtime.CompilerServices;
	using System.Runtime.ConstrainedExecution;
	using System.Runtime.Serialization;
	using System.Security;
	using System.Threading;


	// Singleton class to run custom handlers during the unloading of a module or appdomain
	internal class ModuleUninitializer : System.Collections.Stack
	{
		[SecurityCritical]
		static ModuleUninitializer()
		{
			ModuleUninitializer._ModuleUninitializer = new ModuleUninitializer();
		}

		[SecuritySafeCritical]
		internal void AddHandler(EventHandler handler)
		{
			// Monitor.Enter sets lockTaken only once the lock is held, so the finally block exits
			// only a lock actually taken.
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
				// Prepares the delegate ahead of time so it can run when invoked during unload.
				RuntimeHelpers.PrepareDelegate(handler);
				base.Push(handler);
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}

		[SecuritySafeCritical]
		private ModuleUninitializer()
		{
			EventHandler ourHandler = new EventHandler(this.SingletonDomainUnload);
			AppDomain.CurrentDomain.DomainUnload += ourHandler;
			// The same handler is attached to both events.
			AppDomain.CurrentDomain.ProcessExit += ourHandler;
		}

		[PrePrepareMethod]
		[SecurityCritical]
		private void SingletonDomainUnload(Object source, EventArgs arguments)
		{
			bool lockTaken = false;
			RuntimeHelpers.PrepareConstrainedRegions();
			try
			{
				RuntimeHelpers.PrepareConstrainedRegions();
				Monitor.Enter(ModuleUninitializer.@lock, ref lockTaken);
				IEnumerator enumerator = base.GetEnumerator();
				try
				{
					// A Stack enumerates from the top, so handlers run newest first: with A added
					// before B, B runs before A.
					while (enumerator.MoveNext())
					{
						((System.EventHandler )enumerator.Current).Invoke(source, arguments);
					}
				}
				finally
				{
					(enumerator as IDisposable)?.Dispose();
				}
			}
			finally
			{
				if (lockTaken)
				{
					Monitor.Exit(ModuleUninitializer.@lock);
				}
			}
		}

		/// <summary>
		/// Static field initializers run before the static constructor body, so the lock exists
		/// before the singleton is created.
		/// </summary>
		private static object @lock = new object();

		internal static ModuleUninitializer _ModuleUninitializer;
	}



	[Serializable]
	internal class OpenMPWithMultipleAppdomainsException : Exception
	{
		protected OpenMPWithMultipleAppdomainsException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}

		public OpenMPWithMultipleAppdomainsException()
		{
		}
	}
}
