namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;

    /// <summary>A serializer that writes unit configuration on a stream</summary>
    public abstract class Writer : IDisposable
    {
        State _state;

        /// <summary>Releases resources</summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            Dispose(true);
        }

        /// <summary>Flushes the serializer</summary>
        public virtual void Flush()
        { }

        /// <summary>Writes an attribute without a value</summary>
        /// <param name="name">Attribute name</param>
        public void WriteAttribute(string name)
        {
            WriteAttribute(name, null);
        }

        /// <summary>Writes an attribute</summary>
        /// <param name="name">Attribute name</param>
        /// <param name="value">Attribute value</param>
        public virtual void WriteAttribute(string name, string value)
        {
            // Attributes are valid only while an instance is open.
            ChangeState(State.Instance, State.Instance);
        }

        /// <summary>Writes the document header</summary>
        /// <param name="domain">The domain name</param>
        /// <param name="version">Version string</param>
        public virtual void WriteHeader(string domain, string version)
        {
            WriteHeader(domain, version, null, null);
        }

        /// <summary>Writes the document header</summary>
        /// <param name="domain">The domain name</param>
        /// <param name="cfgVersion">The RobotStudio (or cfg) version</param>
        /// <param name="ctrlHighVersion">Controller software higher version</param>
        /// <param name="ctrlLowVersion">Controller software lower version</param>
        public virtual void WriteHeader(string domain, string cfgVersion,
                string ctrlHighVersion, string ctrlLowVersion)
        {
            // The header is accepted only once, as the first call made on the writer.
            ChangeState(State.Initial, State.Body);
        }

        /// <summary>Writes the unit properties</summary>
        /// <param name="properties">Unit properties</param>
        /// <remarks>
        /// Can be called after a header.
        /// </remarks>
        public virtual void WriteProperties(string properties)
        {
            // Properties may follow the header or earlier properties, but they cannot come after
            // any type has started.
            ChangeState(State.Body, State.Body);
        }

        /// <summary>Starts a new instance on the stream</summary>
        /// <exception cref="System.InvalidOperationException">
        /// If the current state is not type
        /// </exception>
        public virtual void WriteStartInstance()
        {
            ChangeState(State.Type, State.Instance);
        }

        /// <summary>Ends the current instance</summary>
        /// <exception cref="System.InvalidOperationException">
        /// If the current state is not instance
        /// </exception>
        public virtual void WriteEndInstance()
        {
            ChangeState(State.Instance, State.Type);
        }

        /// <summary>Starts a new type</summary>
        /// <param name="name">Type name</param>
        public void WriteStartType(string name)
        {
            WriteStartType(name, null);
        }

        /// <summary>Starts a new type with an optional alias</summary>
        /// <param name="name">Type name</param>
        /// <param name="alias">Type alias</param>
        public virtual void WriteStartType(string name, string alias)
        {
            ChangeState(State.Body, State.Type);
        }


        /// <summary>Ends the current type</summary>
        /// <exception cref="System.InvalidOperationException">
        /// If the current state is not type.
        /// </exception>
        public virtual void WriteEndType()
        {
            ChangeState(State.Type, State.Body);
        }

        /// <summary>Releases resources</summary>
        /// <param name="disposing">
        /// true if resources must be released
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Flushing on dispose pushes buffered text out before derived writers close their
            // streams.
            if (disposing)
            {
                Flush();
            }
        }

        // Changes and checks state
        void ChangeState(State expected, State @new)
        {
            // The state check comes first, so any call out of order throws
            // InvalidOperationException before derived classes write anything.
            if (_state != expected)
            {
                throw new InvalidOperationException();
            }
            // Lists every allowed transition: Initial to Body; Body to Body or Type; Type to
            // Instance or Body; Instance to Instance or Type. There is no way back to Initial.
            bool ok = (_state == State.Initial && @new == State.Body) ||
                      (_state == State.Body && @new == State.Body) ||
                      (_state == State.Body && @new == State.Type) ||
                      (_state == State.Type && @new == State.Instance) ||
                      (_state == State.Type && @new == State.Body) ||
                      (_state == State.Instance && @new == State.Instance) ||
                      (_state == State.Instance && @new == State.Type);
            if (ok)
            {
                _state = @new;
            }
            else
            {
                throw new InvalidOperationException();
            }
        }


        // Internal states of the writer
        enum State
        {
            Initial,
            Body,
            Type,
            Instance
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
