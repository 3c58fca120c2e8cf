using System;
using System.Diagnostics;

namespace DRAVEVIO.Robotics.RobotStudio
{
    /// <summary>
    /// Provides parameter validation functions
    /// </summary>
    public static class APIAssert
    {
        /// <summary>
        /// Throws InvalidOperationException when RobotStudioAPI has not been initialized.
        /// </summary>
        public static void Initialized()
        {
            if (!RobotStudioAPI.Initialized)
                throw new InvalidOperationException("API not initialized");
        }

        /// <summary>
        /// Validates that an object is not null.
        /// </summary>
        /// <remarks>
        /// If the object is null throws a ArgumentNullException.
        /// </remarks>
        /// <param name="anObject">The object to be tested.</param>
        /// <exceptions>
        /// <para>Throws ArgumentNullException if the passed object is null.</para>
        /// </exceptions>
        [DebuggerHidden]
        public static void IsNotNull(object anObject)
        {
            IsNotNull(anObject, String.Empty);
        }

        /// <summary>
        /// Validates that an object is not null.
        /// </summary>
        /// <param name="anObject">The object to be tested.</param>
        /// <param name="message">The message that should be shown if the condition evaluates to false.</param>
        /// <exceptions>
        /// <para>Throws ArgumentNullException if the passed object is null.</para>
        /// </exceptions>
        [DebuggerHidden]
        public static void IsNotNull(object anObject, string message)
        {
            // The message is passed as the ParamName argument, so it is reported as the parameter
            // name, not as the exception message.
            if (anObject == null)
                throw new ArgumentNullException(message);
        }

        /// <summary>
        /// Validates that a string object is not empty.
        /// </summary>
        /// <remarks>
        /// If the object is null or a string of length 0 then this method will throw an exception.
        /// </remarks>
        /// <param name="aString">The string object to be tested.</param>
        /// <exceptions>
        /// <para>Throws ArgumentNullException if the passed object is null.</para>
        /// <para>Throws ArgumentException if the string is empty(length 0).</para>
        /// </exceptions>
        [DebuggerHidden]
        public static void IsNotEmpty(string aString)
        {
            IsNotEmpty(aString, String.Empty);
        }

        /// <summary>
        /// Validates that a string object is not empty.
        /// </summary>
        /// <param name="aString">The string object to be tested.</param>
        /// <param name="message">The message that should be shown if the condition evaluates to false.</param>
        /// <exceptions>
        /// <para>Throws ArgumentNullException if the passed object is null.</para>
        /// <para>Throws ArgumentException if the string is empty(length 0).</para>
        /// </exceptions>
        [DebuggerHidden]
        public static void IsNotEmpty(string aString, string message)
        {
            // A null string fails here with an empty parameter name; the caller's message is not
            // used.
            IsNotNull(aString);
            // Only the exact empty string fails; whitespace-only strings pass.
            if (aString == String.Empty)
                throw new ArgumentException(message);
        }

        /// <summary>
        /// Validates that two referenes are equal.
        /// </summary>
        /// <param name="expected">Expected value/</param>
        /// <param name="actual">Actual value.</param>
        /// <exceptions>
        /// <para>Throws ArgumentException if the passed references are not equal.</para>
        /// </exceptions>
        [DebuggerHidden]
        public static void AreEqual(object expected, object actual)
        {
            AreEqual(expected, actual, String.Empty);
        }

        /// <summary>
        /// Validates that two referenes are equal.
        /// </summary>
        /// <param name="expected">Expected value.</param>
        /// <param name="actual">Actual value.</param>
        /// <param name="message">The message that should be shown if the condition evalutes to false.</param>
        /// <exceptions>
        /// <para>Throws ArgumentException if the passed references are not equal.</para>
        /// </exceptions>
        [DebuggerHidden]
        public static void AreEqual(object expected, object actual, string message)
        {
            // Uses reference comparison on object, so boxed value types or equal strings in
            // distinct instances count as unequal.
            if (expected != actual)
                throw new ArgumentException(message);
        }
    }
}
