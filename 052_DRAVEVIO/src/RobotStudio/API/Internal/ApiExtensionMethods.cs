using DRAVEVIO.Robotics.Math;
using DRAVEVIO.Robotics.RobotStudio;
using DRAVEVIO.Robotics.RobotStudio.Diagnostics;
using RobotStudio.API.Core;
using System;
using System.Diagnostics;
using System.Collections;
using System.Collections.Generic;
using System.IO.Compression;
using System.Linq;
using System.Windows.Forms;
using System.Threading.Tasks;

namespace RobotStudio.API.Internal
{
    public static class ApiExtensionMethods
    {
        public static void RaiseEvent( this EventHandler ev, object sender )
        {
            if( ev != null )
            {
                try
                {
                    ev( sender, EventArgs.Empty );
                }
                catch( Exception ex )
                {
                    // Handler exceptions are logged and swallowed so that one failing subscriber
                    // cannot stop the code that raised the event.
                    ApplicationLogger.LogExceptionOnce( null, ex, true );
                }
            }
        }

        public static void RaiseEvent<T>( this EventHandler<T> ev, object sender, T args ) where T : EventArgs
        {
            try
            {
                if( ev != null )
                    ev( sender, args );
            }
            catch( Exception ex )
            {
                ApplicationLogger.LogException( ex );
            }
        }

        /// <summary>
        /// Raises the event with a null sender.
        /// </summary>
        public static void RaiseEvent( this EventHandler ev )
        {
            ev.RaiseEvent( null );
        }

        /// <summary>
        /// Uses DynamicInvoke, so exceptions from handlers arrive wrapped in
        /// TargetInvocationException before they are logged.
        /// </summary>
        public static void RaiseEvent<T>( this Delegate ev, object sender, T args ) where T : EventArgs
        {
            if( ev != null )
            {
                try
                {
                    ev.DynamicInvoke( sender, args );
                }
                catch( Exception ex )
                {
                    ApplicationLogger.LogExceptionOnce( null, ex, true );
                }
            }
        }

        /// <summary>
        /// Passes the event on to ChangeNotificationManager instead of invoking the handlers here.
        /// </summary>
        public static void DelayRaiseEvent( this EventHandler ev, object sender )
        {
            if( ev != null )
            {
                ChangeNotificationManager.RaiseEvent( ev, sender );
            }
        }

        public static void DelayRaiseEvent<T>( this Delegate ev, object sender, T args )
        {
            if( ev != null )
            {
                ChangeNotificationManager.RaiseEvent( ev, sender, args );
            }
        }

        /// <summary>
        /// Picks out the first parent with type T. Parent is here considered to be the internal parent, not the collection parent.
        /// </summary>
        public static T GetInternalParentOfType<T>( this ProjectObject po ) where T : class
        {
            return GetInternalParentOfType<T>( po, false );
        }

        /// <summary>
        /// Picks out the closest parent of type T. Parent is here considered to be the internal parent, not the collection parent.
        /// Will return null if the type is not found.
        /// </summary>
        /// <param name="po">The starting node.</param>
        public static T GetInternalParentOfType<T>( this ProjectObject po, bool includeSelf ) where T : class
        {
            // With includeSelf false the walk starts at the internal parent; with true the object
            // itself is checked first.
            if( po == null )
            {
                return null;
            }

            if( !includeSelf )
            {
                po = po.InternalParent;
            }


            for( ; po != null; po = po.InternalParent )
            {
                T ret = po as T;

                if( ret != null )
                {
                    return ret;
                }
            }

            return null;
        }

        /// <summary>
        /// Same as GetInternalParentOfType but with a predicate instead.
        /// </summary>
        public static ProjectObject FindInternalParent( this ProjectObject po, Predicate<ProjectObject> pred, bool includeSelf )
        {
            // Unlike GetInternalParentOfType, a null po throws here when includeSelf is false.
            for( ProjectObject current = includeSelf ? po : po.InternalParent; current != null; current = current.InternalParent )
            {
                if( pred( current ) )
                {
                    return current;
                }
            }
            return null;
        }

        /// <summary>
        /// Finds the upper most object in the internal parent chain.
        /// </summary>
        public static ProjectObject GetRoot( this ProjectObject po )
        {
            // Returns po itself when it has no internal parent, and null only when po is null.
            for( ProjectObject current = po; current != null; current = current.InternalParent )
            {
                if( current.InternalParent == null )
                {
                    return current;
                }
            }
            return null;
        }

        #region descendants

        // Encapsulates the recursion in an extension method so it can be applied to all sequences.
        public static IEnumerable<T> Descendants<T>( this IEnumerable<T> source
                                                   , Func<T, IEnumerable<T>> descendFunc )
                                                    where T : class
        {
            // Depth-first pre-order walk. Null nodes are skipped together with everything below
            // them.
            foreach( var nodeValue in source )
            {
                if( nodeValue != null )
                {
                    yield return nodeValue;

                    foreach( var desc in descendFunc( nodeValue ).Descendants( descendFunc ) )
                    {
                        yield return desc;
                    }
                }
            }
        }

        public static IEnumerable<ProjectObject> Descendants( this ProjectObject source )
        {
            return source.Descendants( false );
        }

        /// <summary>
        /// Walks InternalChildren depth-first, while GetAllParents follows Parent rather than
        /// InternalParent.
        /// </summary>
        public static IEnumerable<ProjectObject> Descendants( this ProjectObject source, bool includeSelf )
        {
            if( includeSelf )
            {
                yield return source;
            }
            foreach( ProjectObject child in source.InternalChildren )
            {
                yield return child;
                foreach( ProjectObject x in child.Descendants() )
                {
                    yield return x;
                }
            }
        }

        /// <summary>
        /// Searches all descendants recursively for the first node matching <paramref name="pred"/>.
        /// </summary>
        public static ProjectObject FindDescendant( this ProjectObject po, Func<ProjectObject, bool> pred )
        {
            // The starting node itself is never tested, only the nodes below it.
            return po.InternalChildren
                .Descendants( o => o.InternalChildren )
                .FirstOrDefault( pred );
        }

        #endregion

        /// <summary>
        /// Checks if this object is a descendant of <paramref name="parentObj"/>.
        /// </summary>
        /// <param name="trueIfSame">true if the method should return true if obj == parentObj.</param>
        /// <returns>true if this object is a descendant of <paramref name="parentObj"/>.</returns>
        public static bool IsDescendant( this ProjectObject obj, ProjectObject parentObj, bool trueIfSame )
        {
            // When obj and parentObj are the same object, trueIfSame alone decides the result.
            if( obj == parentObj && !trueIfSame )
            {
                return false;
            }
            for( ; obj != null; obj = obj.InternalParent )
            {
                if( obj == parentObj )
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets all parents of a project object. Similar to Descendants().
        /// </summary>
        /// <param name="po">The object whose parents to get.</param>
        /// <param name="includeSelf">If the object itself should be included.</param>
        /// <returns>An IEnumerable object containing all the parents.</returns>
        public static IEnumerable<ProjectObject> GetAllParents( this ProjectObject po, bool includeSelf )
        {
            if( !includeSelf )
            {
                po = po.Parent;
            }
            while( po != null )
            {
                yield return po;
                po = po.Parent;
            }
        }

        public static void Invoke( this Control control, Action action )
        {
            // The cast picks the Control.Invoke(Delegate) overload instead of calling this
            // extension again.
            control.Invoke( ( Delegate ) action );
        }

        public static IAsyncResult BeginInvoke( this Control control, Action action )
        {
            return control.BeginInvoke( ( Delegate ) action );
        }

        public static void AddRange<T>( this ICollection<T> coll, IEnumerable<T> items )
        {
            foreach( T item in items )
            {
                coll.Add( item );
            }
        }

        public static void AddRange( this IList coll, IEnumerable items )
        {
            foreach( object item in items )
            {
                coll.Add( item );
            }
        }

        public static HashSet<T> ToHashSet<T>( this IEnumerable<T> source )
        {
            return new HashSet<T>( source );
        }

        public static bool IsZipFile( this Project proj )
        {
            return proj.PimDocument.IsZipFile;
        }

        /// <summary>
        /// Resets the dirty flag of the project, if not <c>null</c>.
        /// </summary>
        public static void ResetDirtyFlag( this Project proj )
        {
            if( proj != null )
            {
                proj.ResetDirtyFlag();
            }
        }


        /// <summary>
        /// Compiled away entirely outside DEBUG builds.
        /// </summary>
        [Conditional( "DEBUG" )]
        public static void TraceRemainingHandlers( this Delegate e, string name )
        {
            if( e != null )
            {
                foreach( Delegate d in e.GetInvocationList() )
                {
                    object target = d.Target;
                }
            }
        }

        public static string ToDisplayString( this Vector3 vec, Quantity quantity )
        {
            MeasuringUnit unit = quantity.ActiveMeasuringUnit;
            return string.Format( "[{0} {1} {2}]", unit.ConvertFromSIToDisplayString( vec.x ),
                                  unit.ConvertFromSIToDisplayString( vec.y ),
                                  unit.ConvertFromSIToDisplayString( vec.z ) );
        }

        public static bool ContainsKey( this AttributeCollection coll, string key )
        {
            return coll.ContainsAttributeKey( key );
        }

        /// <summary>
        /// Follows InnerException down to the innermost exception. A null input gives null.
        /// </summary>
        public static Exception Unwrap( this Exception ex )
        {
            if( ex == null )
            {
                return null;
            }

            if( ex.InnerException == null )
            {
                return ex;
            }
            else
            {
                return ex.InnerException.Unwrap();
            }
        }

        /// <summary>
        /// Waits for a task to complete within a specified time limit.
        /// </summary>
        /// <param name="task">The task to await.</param>
        /// <param name="timeout">The time to wait in ms.</param>
        /// <returns>true if the task completes within the specified time, otherwise false.</returns>
        public static async Task<bool> WaitAsync( this Task task, int timeout )
        {
            // The timeout is a Task.Delay duration in milliseconds, so -1 waits with no limit.
            Task any = await Task.WhenAny( task, Task.Delay( timeout ) );
            if( any == task )
            {
                // Awaiting the finished task rethrows its exception, so a failed task throws here
                // rather than returning true.
                await task;
                return true;
            }
            else
            {
                // Observe failure later
                ObserveAndLogException( task );
                return false;
            }
        }

        private static async void ObserveAndLogException( Task task )
        {
            try
            {
                await task;
            }
            catch( Exception ex )
            {
                ApplicationLogger.LogException( ex, false );
            }
        }

        /// <summary>
        /// Gets a value from the collection by key.
        /// </summary>
        /// <param name="ac">the collection</param>
        /// <param name="key">the key of the item to retrieve</param>
        /// <returns>the value of the item, or null if not found.</returns>
        public static object Get( this AttributeCollection ac, string key )
        {
            object value;
            // The value stays null when the key is missing.
            ac.TryGetValue( key, out value );
            return value;
        }

        /// <summary>
        /// Parses an enum from a string, is sutable in a dynamic context.
        /// </summary>
        public static T ParseEnum<T>( this string s ) where T : struct
        {
            // Enum.Parse is case-sensitive here and throws for names that do not match.
            return ( T ) Enum.Parse( typeof( T ), s );
        }
    }
}
