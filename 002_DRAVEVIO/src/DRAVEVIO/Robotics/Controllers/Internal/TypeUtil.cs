/*
 * Reflection helpers that test whether one type equals, derives from or implements another. Is
 * combines all three and is the only one that throws ArgumentNullException.
 */
namespace DRAVEVIO.Robotics.Controllers.Internal
{
    using System;

    public static class TypeUtil
    {
        public static bool Implements(Type check, Type @interface)
        {
            if (!@interface.IsInterface)
            {
                return false;
            }
            // Matches by full name, case-sensitively. GetInterface also finds interfaces that come
            // from base types or other interfaces.
            Type type = check.GetInterface(@interface.FullName, false);
            return (type != null);
        }

        public static bool Implements<T1, T2>()
        {
            return Implements(typeof(T1), typeof(T2));
        }

        public static bool Inherits(Type check, Type type)
        {
            // Value types and interface targets return false at once, so Inherits(int, ValueType)
            // is false even though int derives from ValueType.
            if (check.IsValueType || type.IsValueType || type.IsInterface)
            {
                return false;
            }
            bool flag = false;
            // Starts at the base type, so a type never inherits itself. With check string and type
            // object, the loop reaches object and returns true.
            for (Type type2 = check.BaseType; (type2 != null) && !flag; type2 = type2.BaseType)
            {
                flag = type2 == type;
            }
            return flag;
        }

        public static bool Inherits<T1, T2>()
        {
            return Inherits(typeof(T1), typeof(T2));
        }

        public static bool Is(Type check, Type type)
        {
            string paramName = null;
            if (check == null)
            {
                paramName = "check";
            }
            else if (type == null)
            {
                paramName = "type";
            }
            if (paramName != null)
            {
                throw new ArgumentNullException(paramName);
            }
            // Inherits needs a non-interface target and Implements needs an interface target, so
            // at most one of them can succeed.
            return (((check == type) || Inherits(check, type)) || Implements(check, type));
        }
    }
}
