/*
 * Declares the attributes that mark types and fields for persistence. PimTypeInfo and
 * PimTypeManager read the persistent and stream attributes through reflection.
 */
using System;

namespace RobotStudio.API.Core
{
    public class PersistentAttribute : Attribute
    {
        public PersistentAttribute(string name)
        {
            this.PersistentName = name;
        }

        public string PersistentName
        {
            get;
            private set;
        }

        /// <summary>
        /// When set, PimTypeInfo also registers this type and points its PimType back at the
        /// annotated type, so FromPersistentName returns the external type's info for this name.
        /// </summary>
        public Type ExternalType {
            get;
            set;
        }

        public string ObjectCreator {
            get;
            set;
        }

        public PimConvert Convert
        {
            get;
            set;
        }

        public bool Obsolete { get; set; }

        public string OldName { get; set; }

    }

    [AttributeUsage(AttributeTargets.Class)]
    public class NonPersistentAttribute : Attribute
    {
        public NonPersistentAttribute(bool recursive)
        {
            Recursive = recursive;
        }
        public bool Recursive
        {
            get;
            private set;
        }
    }

    public class PersistentStreamAttribute : Attribute
    {
        public PersistentStreamAttribute(string name, String extension, int priority=0)
        {
            // The extension must carry its leading dot, because the stream suffix is built as "."
            // + StreamType + Extension.
            if (!extension.StartsWith("."))
                throw new ArgumentException("extension");

            StreamType = name;
            Extension = extension;
            Priority = priority;
        }

        public string StreamType {get; private set;}
        public string Extension {get; private set;}
        public int Priority {get; private set;}
    }
}
