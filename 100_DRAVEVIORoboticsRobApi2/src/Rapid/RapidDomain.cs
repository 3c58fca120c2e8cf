using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using DRAVEVIO.Robotics.RobApi2.Rapid.Symbol;

namespace DRAVEVIO.Robotics.RobApi2.Rapid
{
    /// <summary>
    /// Provide the functionality to get the execution state, variables and persistents.
    /// </summary>
    public class RapidDomain
    {
        private Lazy<Execution> _execution;
        private Lazy<SymbolDomain> _symbolDomain;
        private Lazy<TaskDomain> _taskDomain;
        private RwsTransport _transport;
        /// <summary>
        /// Keyed by symbol HREF, so repeated lookups of one persistent return the same instance and
        /// share its subscription and changed event.
        /// </summary>
        private Dictionary<string, Persistent> _persistent = new Dictionary<string, Persistent>();

        internal RapidDomain(RwsTransport _transport)
        {
            // Inside the lambdas below, _transport is the constructor parameter, which is the same
            // object as the field.
            this._transport = _transport;
            _execution = new Lazy<Execution>(() =>
            {
                try
                {
                    return new Execution(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
            _taskDomain = new Lazy<TaskDomain>(() =>
            {
                try
                {
                    // TaskDomain receives this domain as well as the transport.
                    return new TaskDomain(this, _transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
            _symbolDomain = new Lazy<SymbolDomain>(() =>
            {
                try
                {
                    return new SymbolDomain(_transport);
                }
                catch (Exception e)
                {
                    Logger.LogException(e);
                    throw;
                }
            });
        }

        /// <summary>
        /// Returns the cached state.
        /// </summary>
        public ExecutionState ExecutionState
        {
            get
            {
                // The first read creates Execution, which starts its background state fetch, so
                // the enum default can be returned until that fetch completes.
                return _execution.Value.State;
            }
        }

        /// <summary>
        /// Gets the <see cref="Execution"/> property.
        /// </summary>
        public Execution Execution
        {
            get
            {
                return _execution.Value;
            }
        }     
           
        /// <summary>
        /// Gets the <see cref="SymbolDomain"/>.
        /// </summary>
        public SymbolDomain Symbols
        {
            get
            {
                return _symbolDomain.Value;
            }
        }

        /// <summary>
        /// Gets the <see cref="TaskDomain"/>.
        /// </summary>
        public TaskDomain Tasks
        {
            get
            {
                return _taskDomain.Value;
            }
        }

        /// <summary>
        /// Add a function to the execution changed event.
        /// </summary>
        /// <param name="changed">The function to add.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns></returns>
        public async Task AddHandlerToChangedEvent(EventHandler<ExecutionStateEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            await _execution.Value.AddHandlerToChangedEvent(changed, token);
        }

        /// <summary>
        /// Remove a function to the execution changed event.
        /// </summary>
        /// <param name="changed">The function to remove.</param>
        /// <param name="token">The cancellation token.</param>
        /// <returns></returns>
        public async Task RemoveHandlerToChangedEvent(EventHandler<ExecutionStateEventArgs> changed, CancellationToken token = default(CancellationToken))
        {
            await _execution.Value.RemoveHandlerToChangedEvent(changed, token);
        }

        /// <summary>
        /// Get the variable at the sopecified symbol path.
        /// </summary>
        /// <param name="symbol">The path to the symbol.</param>
        /// <returns>The <see cref="Variable"/> at the specified path.</returns>
        public async Task<Variable> GetVariableAsync(RobSymbol symbol)
        {
            // Unlike persistents, a new Variable is created on every call. Null is returned when
            // the reply holds no resource state.
            var result = await _transport.GetAppStateAsync(symbol.HREF);
            if (result != null && result.State != null)
            {
                var resource = result.State as Parser.ResourceState;
                if (resource != null)
                {
                    var res = resource.Resources.FirstOrDefault();
                    // The data link of the first resource becomes the value URL.
                    return new Variable(_transport, symbol, res.Data.Href);
                }
            }
            return null;
        }

        /// <summary>
        /// Get the <see cref="RapidVariable"/> at the specified path.
        /// </summary>
        /// <param name="path">The path to the variable.</param>
        /// <returns></returns>
        public RapidVariable GetRapidVariable(string path)
        {
            // No request is made here, and the path is passed through unchanged.
            return new RapidVariable(path, _transport);
        }

        /// <summary>
        /// Gets the <see cref="Persistent"/> at the specified symbol.
        /// </summary>
        /// <param name="symbol">The path to the persistant symbol.</param>
        /// <returns>The <see cref="Persistent"/> at the specified symbol path.</returns>
        public async Task<Persistent> GetPersistentAsync(RobSymbol symbol)
        {
            // A cache hit returns without contacting the controller.
            if (_persistent.ContainsKey(symbol.HREF) == true)
            {
                return _persistent[symbol.HREF];
            }

            var result = await _transport.GetAppStateAsync(symbol.HREF);
            if (result != null && result.State != null)
            {
                var resource = result.State as Parser.ResourceState;
                if (resource != null)
                {
                    var res = resource.Resources.FirstOrDefault();
                    var persistent = new Persistent(_transport, symbol, res.Data.Href);
                    // Only successful lookups are cached, so a null result is requested again on
                    // the next call.
                    _persistent.Add(symbol.HREF, persistent);
                    return persistent;
                }
            }
            return null;

        }
    }
}
