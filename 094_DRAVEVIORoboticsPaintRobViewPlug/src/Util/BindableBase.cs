using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Windows.Markup;
using System.Windows.Threading;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Util
{
    /// <summary>
    /// Implementation of <see cref="INotifyPropertyChanged"/> to simplify models.
    /// </summary>
    public class BindableBase : INotifyPropertyChanged
    {
        /// <summary>
        /// Static, so one dispatcher is shared by every BindableBase instance in the process; null
        /// means events are raised synchronously.
        /// </summary>
        private static Dispatcher _dispatcher;

        /// <summary>
        /// Call once from the UI thread's dispatcher before models raise events; passing null
        /// restores synchronous raising.
        /// </summary>
        public static void SetDispatcher(Dispatcher dispatcher)
        {
            _dispatcher = dispatcher;
        }

        /// <summary>
        /// Multicast event for property change notifications.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Checks if a property already matches a desired value. Sets the property and
        /// notifies listeners only when necessary.
        /// </summary>
        /// <typeparam name="T">Type of the property.</typeparam>
        /// <param name="storage">Reference to a property with both getter and setter.</param>
        /// <param name="value">Desired value for the property.</param>
        /// <param name="propertyName">Name of the property used to notify listeners. This
        /// value is optional and can be provided automatically when invoked from compilers that
        /// support CallerMemberName.</param>
        /// <returns>True if the value was changed, false if the existing value matched the
        /// desired value.</returns>
        protected virtual bool SetProperty<T>(ref T storage, T value, [CallerMemberName] string propertyName = null)
        {
            // object.Equals treats two nulls as equal and calls the type's Equals override, so an
            // unchanged value raises no event.
            if (object.Equals(storage, value))
            {
                return false;
            }

            storage = value;
            this.OnPropertyChanged(propertyName);
            return true;
        }

        /// <summary>
        /// Notifies listeners that a property value has changed.
        /// </summary>
        /// <param name="propertyName">Name of the property used to notify listeners.</param>
        protected virtual void OnPropertyChanged(string propertyName = null)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call cannot cause a null reference.
            var eventHandler = PropertyChanged;
            if (eventHandler != null)
            {
                // Without a dispatcher the handler runs on the calling thread; with one it is
                // queued asynchronously, so listeners may see the new value after SetProperty has
                // returned.
                if(_dispatcher == null)
                    eventHandler(this, new PropertyChangedEventArgs(propertyName));
                else
                _dispatcher.BeginInvoke(new System.Action(() => { eventHandler(this, new PropertyChangedEventArgs(propertyName)); }));
            }
        }
        /// <summary>
        /// Notifies listeners that the property named by the expression (() => Property) changed.
        /// </summary>
        protected void OnPropertyChanged<T>(System.Linq.Expressions.Expression<Func<T>> property)
        {
            var member = property.Body as System.Linq.Expressions.MemberExpression;
            this.OnPropertyChanged(member != null ? member.Member.Name : null);
        }

        /// <summary>
        /// Queues the action on the shared dispatcher; if none is set the action is silently
        /// dropped and never runs. Static, as views call it on the class to reach the UI thread.
        /// </summary>
        public static void BeginInvoke(System.Action action)
        {
            if (_dispatcher != null)
            {
                _dispatcher.BeginInvoke(action);
            }
        }

    }
}
