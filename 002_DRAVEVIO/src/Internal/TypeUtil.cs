using System;

namespace DRAVEVIO.Robotics.Controllers.Internal
{
	public static class TypeUtil
	{
		/// <summary>
		/// Determines whether a type is the same type, inherits from a type or implements  a type.
		/// </summary>
		/// <param name="check">The type to check.</param>
		/// <param name="type">The type.</param>
		/// <returns><c>true</c> if <paramref name="check"/> is the same type as <paramref name="type"/> or inherits 
		/// from <paramref name="type"/>, in the latter case, when <paramref name="type"/> is an interface, 
		/// returns <c>true</c> if <paramref name="check"/> implements this interface; otherwise, <c>false</c>.</returns>
		public static bool Is(Type check, Type type)
		{
			// The first null argument, in the order check then type, is named in the exception.
			string args = check == null ? "check" : type == null ? "type" : null;
			if (args != null)
			{
				throw new ArgumentNullException(args);
			}
			return check == type || Inherits(check, type) || Implements(check, type);
		}

		/// <summary>
		/// Determines whether a type <c>Type1</c> inherits from a type <c>Type2</c>.
		/// </summary>
		/// <param name="check">The type in the parent chain to look for.</param>
		/// <param name="type">The type.</param>
		/// <returns><c>true</c> if <paramref name="check"/> is the super class of <paramref name="type"/>;
		/// otherwise, <c>false</c>.</returns>
		public static bool Inherits(Type check, Type type)
		{
			// Value types and interfaces never count as inherited here; interfaces are handled by
			// Implements.
			if (check.IsValueType || type.IsValueType || type.IsInterface)
				return false;
			bool inherits = false;
			// The loop walks up base types, beginning with the parent of check. The type itself
			// never matches, so Is tests equality on its own.
			for (Type next = check.BaseType; next != null && !inherits; inherits = (next == type), next = next.BaseType) ;
			return inherits;
		}


		/// <summary>
		/// General-purpose type inheritance test method.
		/// </summary>
		/// <typeparam name="T1">The type to test.</typeparam>
		/// <typeparam name="T2">The super type.</typeparam>
		/// <returns><c>true</c> if <c>T1</c> inherits <c>T2</c>; otherwise, <c>false</c>.</returns>
		public static bool Inherits<T1, T2>()
		{
			return Inherits(typeof(T1), typeof(T2));
		}

		/// <summary>
		/// Determines if aType implements an interface aInterface.
		/// </summary>
		/// <param name="check">The type</param>
		/// <param name="interface">The interface.</param>
		/// <returns><c>true</c> if the type implements the interface; otherwise, <c>false</c>.</returns>
		public static bool Implements(Type check, Type @interface)
		{
			if (!@interface.IsInterface)
			{
				return false;
			}
			// The lookup is by full name and case-sensitive.
			Type implements = check.GetInterface(@interface.FullName, false);
			return (implements != null);
		}

		/// <summary>
		/// General-purpose type inheritance test method.
		/// </summary>
		/// <typeparam name="T1">The type to test.</typeparam>
		/// <typeparam name="T2">The interface.</typeparam>
		/// <returns><c>true</c> if type <c>T1</c> implements interface <c>T2</c>; otherwise, <c>false</c>.</returns>
		public static bool Implements<T1, T2>()
		{
			return Implements(typeof(T1), typeof(T2));
		}
	}
}
