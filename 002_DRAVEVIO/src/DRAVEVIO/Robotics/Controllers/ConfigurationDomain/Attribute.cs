/*
 * Wraps a configuration attribute that belongs to a type, and optionally to an instance, and lets
 * callers find attributes by position or by name. The descriptive values come from a single
 * GetAttributeInfo call, made lazily the first time any of them is read. TypeCode is fetched
 * separately through the owning type's adapter and cached on its own. AttributeCollection adds
 * typed access over the base list and a linear lookup by name.
 */
namespace DRAVEVIO.Robotics.Controllers.ConfigurationDomain
{
    using DRAVEVIO.Robotics;
    using DRAVEVIO.Robotics.Controllers.Internal;
    using System;
    using System.Runtime.InteropServices;

    public class AttributeCollection : EnumerableTCollectionBase<Attribute>
    {
        public int Add(Attribute value)
        {
            return base.List.Add(value);
        }

        public bool Contains(Attribute value)
        {
            return base.List.Contains(value);
        }

        public int IndexOf(Attribute value)
        {
            return base.List.IndexOf(value);
        }

        /// <summary>
        /// Scans in list order using ordinal string equality, so the first attribute with a
        /// matching name wins; returns -1 when nothing matches, for example on an empty collection.
        /// </summary>
        public int IndexOf(string name)
        {
            for (int i = 0; i < base.InnerList.Count; i++)
            {
                if (((Attribute)base.InnerList[i]).Name == name)
                {
                    return i;
                }
            }
            return -1;
        }

        public void Insert(int index, Attribute value)
        {
            base.List.Insert(index, value);
        }

        public void Remove(Attribute value)
        {
            base.List.Remove(value);
        }

        public Attribute this[int index]
        {
            get
            {
                return (Attribute)base.List[index];
            }
            set
            {
                base.List[index] = value;
            }
        }

        /// <summary>
        /// A read-only name lookup built on IndexOf(string); an unknown name throws
        /// ArgumentException with no message rather than returning null.
        /// </summary>
        public Attribute this[string name]
        {
            get
            {
                int i = this.IndexOf(name);
                if (i < 0)
                {
                    throw new ArgumentException();
                }
                return this[i];
            }
        }
    }

    public class Attribute : SDKControllerBoundBase
    {
        private CfgAttributeInfo _info;
        private bool _loaded;
        private Instance _obj;
        private Type _type;
        private TypeCode _attribType;
        private ConfigurationInternal _config;

        /// <summary>
        /// Builds a type-level attribute by chaining to the main constructor with no instance.
        /// </summary>
        internal Attribute(Type type, string name) : this(type, null, name)
        {
        }

        /// <summary>
        /// Captures the configuration service from the owning type's controller at construction, so
        /// every later lazy load goes through that same service.
        /// </summary>
        internal Attribute(Type type, Instance obj, string name) : base(type.Controller, name)
        {
            this._config = type.InternalController.Config;
            this._type = type;
            this._obj = obj;
        }

        /// <summary>
        /// One call fills InitialValue, Mandatory, MaxValue, MinValue, Size and Unit together.
        /// _loaded is set only after the call returns, so if GetAttributeInfo throws, the flag
        /// stays false and the next property read tries again.
        /// </summary>
        private void LoadProperties()
        {
            this._info = this._config.GetAttributeInfo(this);
            this._loaded = true;
        }

        public void Accept(IMetadataVisitor visitor)
        {
            visitor.OnAttribute(this);
        }

        public object InitialValue
        {
            get
            {
                if (!this._loaded)
                {
                    this.LoadProperties();
                }
                return this._info.Initial;
            }
        }

        public bool Mandatory
        {
            get
            {
                if (!this._loaded)
                {
                    this.LoadProperties();
                }
                return this._info.Mandatory;
            }
        }

        public object MaxValue
        {
            get
            {
                if (!this._loaded)
                {
                    this.LoadProperties();
                }
                return this._info.Max;
            }
        }

        public object MinValue
        {
            get
            {
                if (!this._loaded)
                {
                    this.LoadProperties();
                }
                return this._info.Min;
            }
        }

        /// <summary>
        /// Returns VT_EMPTY without contacting the controller.
        /// </summary>
        [Obsolete("No longer supported")]
        public VarEnum NativeType
        {
            get
            {
                return VarEnum.VT_EMPTY;
            }
        }

        public int Size
        {
            get
            {
                if (!this._loaded)
                {
                    this.LoadProperties();
                }
                return this._info.Size;
            }
        }

        public Type Type
        {
            get
            {
                return this._type;
            }
        }

        /// <summary>
        /// TypeCode.Empty serves as the "not fetched yet" marker, so if the adapter answers Empty,
        /// nothing is cached and every read queries again. The query runs inside CurrentContext,
        /// which is disposed when the using block ends.
        /// </summary>
        public TypeCode TypeCode
        {
            get
            {
                if (this._attribType == TypeCode.Empty)
                {
                    using (base.CurrentContext)
                    {
                        this._attribType = this._type.Adapter.GetAttributeType(base.Name);
                    }
                }
                return this._attribType;
            }
        }

        public object Unit
        {
            get
            {
                if (!this._loaded)
                {
                    this.LoadProperties();
                }
                return this._info.Unit;
            }
        }
    }
}
