/*
 * Wraps one configuration type on a robot controller, addressed by a URL, so callers can list,
 * create, delete and read or write its instances and attributes. The constructor opens a
 * controller connection from the URL's second slash-separated segment. Each later call splits the
 * URL again and takes the domain from the fourth segment. Configuration writes and value reads
 * take the type from the fifth segment, while schema reads look it up by the URL's last part as a
 * name. Schema and instance data come from the retained domain, fetched anew on each call, and
 * controller failures are turned into the program's own exceptions.
 */
using System;
using System.Collections.Generic;
using DRAVEVIO.Robotics;
using DRAVEVIO.Robotics.Internal;
using RobotStudio.Services.RobApi;

namespace Adapters
{
    [System.CLSCompliant(false)]
    public class ConfigType : Adapter
    {
        /// <summary>
        /// Created once in the constructor and shared by every method; all controller calls in this
        /// class go through it.
        /// </summary>
        RobControllerConnection _robControllerConnection;

        public ConfigType(Url url)
            : base(url)
        {
            this._url = url;
            // Example: if the URL string splits on '/' into p0, p1, p2, p3, p4, then p1 names the
            // controller here, p3 is later used as the configuration domain and p4 as the type.
            _robControllerConnection = CreateControllerObject(url.ToString().Split('/')[1]);
        }

        public TypeCode GetAttributeType(string name)
        {
            try
            {
                // The whole domain is fetched, then the type and the attribute are found by name,
                // and the attribute's controller type is translated to a TypeCode.
                var domain = _robControllerConnection.GetRetained().GetCfgDomain(_url.ToString().Split('/')[3]).Result;

                return ConvertToTypeCode(domain.Types[_url.LastPartAsName].Attributes[name].Type);
            }
            catch (Exception e)
            {
                // Controller calls are awaited through Result or Wait, which wrap a failure in an
                // AggregateException; the controller's HResult sits on the inner exception, so
                // that is the code mapped to the program's own error. An unknown type or attribute
                // name fails here directly, without an inner exception.
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
        }

        /// <summary>
        /// Maps the five controller scalar types to their matching TypeCode; any other value
        /// becomes Object, which makes GetAttributeValue fall back to an untyped read.
        /// </summary>
        public TypeCode ConvertToTypeCode(Retained.RobCliType type)
        {
            switch (type)
            {
                case Retained.RobCliType.Bool:
                    return TypeCode.Boolean;
                case Retained.RobCliType.String:
                    return TypeCode.String;
                case Retained.RobCliType.Short:
                    return TypeCode.Int16;
                case Retained.RobCliType.Int:
                    return TypeCode.Int32;
                case Retained.RobCliType.Single:
                    return TypeCode.Single;
                default:
                    return TypeCode.Object;
            }
        }

        /// <summary>
        /// Looks through the type's instances in order and returns the read-only flag of the first
        /// whose id matches; the int id is compared as a uint, so -1 is searched for as 4294967295.
        /// </summary>
        public bool InstanceIsReadOnly(int id)
        {
            try
            {
                var domain = _robControllerConnection.GetRetained().GetCfgDomain(_url.ToString().Split('/')[3]).Result;

                foreach (var instance in domain.Types[_url.LastPartAsName].Instances)
                {
                    if (instance.InstanceId.Equals((uint)id))
                        return instance.ReadOnly;
                }
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
            // Reached only when no instance matched, including when the instance list is empty; a
            // fixed error code is raised rather than returning false.
            throw ExceptionManager.Create((uint)0xC004A405);
        }

        public int Create(string name)
        {
            try
            {
                // The controller creates the instance with default attribute values and returns
                // its new id, which is narrowed here to int.
                return (int)_robControllerConnection.Configuration.CreateDefaultInstance(
                    _url.ToString().Split('/')[3], _url.ToString().Split('/')[4], name).Result;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public void Delete(int id)
        {
            try
            {
                // Wait blocks until the controller has finished the removal, so a failure is
                // thrown here rather than later.
                _robControllerConnection.Configuration.DeleteInstance(_url.ToString().Split('/')[3],
                    _url.ToString().Split('/')[4], (uint)id).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }

        public void SetAttributeValue(int id, string name, int index, object value)
        {
            try
            {
                // Writes one value by instance id, attribute name and index, and blocks on the
                // controller task in the same way as Delete.
                _robControllerConnection.Configuration.SetAttributeValue(_url.ToString().Split('/')[3],
                    _url.ToString().Split('/')[4], (uint)id, name, index, value).Wait();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create(e.InnerException.HResult);
            }
        }


        public object GetAttributeValue(int id, string name, int index)
        {
            try
            {
                // A failure in this lookup is already converted to the program's error, and has no
                // inner exception, before this outer handler sees it; its own HResult is then used.
                var attributeType = GetAttributeType(name);
                // The attribute's declared type picks the generic read, so the boxed result
                // carries that CLR type; for example, a Boolean attribute comes back as a boxed
                // bool. The instance id is passed as its decimal string.
                switch (attributeType)
                {
                    case TypeCode.Boolean:
                        return
                            _robControllerConnection.Configuration.GetAttributeValue<bool>(_url.ToString().Split('/')[3],
                                _url.ToString().Split('/')[4], id.ToString(), name).Result;
                    case TypeCode.String:
                        return
                            _robControllerConnection.Configuration.GetAttributeValue<string>(
                                _url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name)
                                .Result;
                    case TypeCode.Int16:
                        return
                            _robControllerConnection.Configuration.GetAttributeValue<Int16>(
                                _url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name)
                                .Result;
                    case TypeCode.Int32:
                        return
                            _robControllerConnection.Configuration.GetAttributeValue<Int32>(_url.ToString().Split('/')[3],
                                _url.ToString().Split('/')[4], id.ToString(), name).Result;
                    case TypeCode.Single:
                        return
                            _robControllerConnection.Configuration.GetAttributeValue<Single>(
                                _url.ToString().Split('/')[3], _url.ToString().Split('/')[4], id.ToString(), name)
                                .Result;
                    default:
                        return
                            _robControllerConnection.Configuration.GetAttributeValue<object>(_url.ToString().Split('/')[3],
                                _url.ToString().Split('/')[4], id.ToString(), name).Result;
                }
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
        }

        /// <summary>
        /// Searches a fresh instance list by name, ignoring case and culture, and returns the id of
        /// the first match. It returns -1 when nothing matches or the list is empty. Failures while
        /// listing are already converted by GetInstances.
        /// </summary>
        public int GetInstance(string name)
        {
            var instances = GetInstances();

            foreach (var i in instances)
            {
                if (i.Name.Equals(name, StringComparison.InvariantCultureIgnoreCase))
                    return i.Id;
            }
            return -1;
        }


        public List<CfgInstance> GetInstances()
        {
            try
            {
                var ret = _robControllerConnection.GetRetained().GetCfgDomain(_url.ToString().Split('/')[3]).Result;
                var cfgInstanceFactory = new CfgInstanceFactory();
                // A null domain yields an empty list rather than an error; otherwise each
                // controller instance is handed to the factory, which builds the returned list.
                if (ret != null)
                {
                    foreach (var instances in ret.Types[_url.LastPartAsName].Instances)
                        cfgInstanceFactory.AddInstanceItemFactory(instances);
                }
                return cfgInstanceFactory.ToList();
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
        }

        public List<string> GetAttributes()
        {
            try
            {
                var ret = _robControllerConnection.GetRetained().GetCfgDomain(_url.ToString().Split('/')[3]).Result;
                var attributes = new List<string>();
                // Collects the attribute names in the order the type lists them; a null domain
                // gives an empty list.
                if (ret != null)
                {
                    foreach (var attribute in ret.Types[_url.LastPartAsName].Attributes)
                        attributes.Add(attribute.Name);
                }
                return attributes;
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
        }

        public CfgAttributeInfo GetAttributeInfo(string name)
        {
            try
            {
                var ret = _robControllerConnection.GetRetained().GetCfgDomain(_url.ToString().Split('/')[3]).Result;
                // Copies the attribute's definition: whether it is mandatory, its element count as
                // Size, its limits and its default value. Each property repeats the lookup by type
                // name and attribute name.
                return new CfgAttributeInfo()
                {
                    Mandatory = ret.Types[_url.LastPartAsName].Attributes[name].Mandatory,
                    Size = ret.Types[_url.LastPartAsName].Attributes[name].Number,
                    Max = ret.Types[_url.LastPartAsName].Attributes[name].Maximum,
                    Min = ret.Types[_url.LastPartAsName].Attributes[name].Minimum,
                    Initial = ret.Types[_url.LastPartAsName].Attributes[name].Default
                };
            }
            catch (Exception e)
            {
                throw ExceptionManager.Create((e.InnerException ?? e).HResult);
            }
        }
    }
}
