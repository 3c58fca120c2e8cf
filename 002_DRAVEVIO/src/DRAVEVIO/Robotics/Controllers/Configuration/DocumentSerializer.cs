namespace DRAVEVIO.Robotics.Controllers.Configuration
{
    using System;

    /// <summary>Provides access to serialize a Document</summary>
    public class DocumentSerializer
    {
        readonly Document _doc;
        Writer _writer;

        /// <summary>Initializes a new instance of the DocumentSerializer class</summary>
        /// <param name="doc">Document to serialize</param>
        /// <exception cref="System.ArgumentNullException">
        /// If doc is null
        /// </exception>
        public DocumentSerializer(Document doc)
        {
            if (doc == null)
            {
                throw new ArgumentNullException("doc");
            }
            _doc = doc;
        }


        /// <summary>Serialize to the specified writer</summary>
        /// <param name="writer">Writer to use</param>
        /// <exception cref="System.ArgumentNullException">
        /// If writer is null
        /// </exception>
        public void Serialize(Writer writer)
        {
            if (writer == null)
            {
                throw new ArgumentNullException("writer");
            }

            try
            {
                _writer = writer;
                Serialize();
            }
            finally
            {
                _writer = null;
            }
        }

        /// <summary>Serialize the document</summary>
        void Serialize()
        {
            WriteHeader();
            WriteProperties();

            foreach (TypeNode type in _doc)
            {
                WriteType(type);
            }
        }

        /// <summary>Writes the header</summary>
        void WriteHeader()
        {
            // A controller version pair is written only when both parts are non-empty; otherwise
            // the writer produces the short header form.
            if (_doc.ControllerVersionHigh.Length > 0 && _doc.ControllerVersionLow.Length > 0)
            {
                _writer.WriteHeader(_doc.Domain, _doc.Version,
                        _doc.ControllerVersionHigh, _doc.ControllerVersionLow);
            }
            else
            {
                _writer.WriteHeader(_doc.Domain, _doc.Version);
            }
        }

        /// <summary>Writes the properties</summary>
        void WriteProperties()
        {
            if (_doc.UnitProperties.Length > 0)
            {
                _writer.WriteProperties(_doc.UnitProperties);
            }
        }

        /// <summary>Writes an instance</summary>
        /// <param name="instance">Instance to write</param>
        void WriteInstance(InstanceNode instance)
        {
            _writer.WriteStartInstance();

            foreach (AttributeNode attr in instance)
            {
                // An empty value is passed as null so the writer emits the attribute name with no
                // value.
                _writer.WriteAttribute(attr.Text, attr.Value.Length > 0 ? attr.Value : null);
            }
            _writer.WriteEndInstance();
        }

        /// <summary>Writes a type</summary>
        /// <param name="type">Type to write</param>
        void WriteType(TypeNode type)
        {
            // An empty alias is passed as null so no "= alias" part is written.
            _writer.WriteStartType(type.Text, type.Alias.Length > 0 ? type.Alias : null);
            foreach (InstanceNode instance in type)
            {
                WriteInstance(instance);
            }
            _writer.WriteEndType();
        }
    }
} // namespace DRAVEVIO.Robotics.Controllers.Configuration
