// Stands in for Prime31's event helpers: fire raises an event's handlers, and does nothing when none is attached.
using System;

namespace Prime31
{
	public static class ActionExtensions
	{
		public static void fire(this Action _handler)
		{
			if (_handler != null)
				_handler();
		}

		public static void fire<T>(this Action<T> _handler, T _param)
		{
			if (_handler != null)
				_handler(_param);
		}
	}
}
