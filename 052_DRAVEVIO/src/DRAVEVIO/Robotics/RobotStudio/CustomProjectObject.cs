/*
 * Lets code persist its own ProjectObject subclasses by registering each type under a string id.
 * RegisterType finds a constructor that takes a LoadContext. It records the type-to-id mapping and
 * an id-to-factory delegate in two static dictionaries, then registers the type with PimTypeInfo.
 * On load, PimObjectCreate reads the id from the TypeId element and calls the matching factory.
 * RegisterType must run for a subclass before that subclass is built through the parameterless
 * constructor, since that constructor throws for unregistered types.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.Serialization;
using RobotStudio.API.Core;
using RobotStudio.API.Persistence;

namespace DRAVEVIO.Robotics.RobotStudio {
  [Persistent("CustomProjectObject")]
  public abstract class CustomProjectObject : ProjectObject {
    [Persistent("TypeId")]
    String _typeId;

    protected CustomProjectObject() {
      // GetType() returns the runtime derived type, so the lookup is keyed by the concrete
      // subclass, and the id found is stored in the persisted _typeId field.
      var exists = _typeIdMap.TryGetValue(GetType(), out _typeId);
      if (!exists) throw new InvalidOperationException("This CustomProjectObject derived type has not been registered.");

    }

    CustomProjectObject(global::RobotStudio.API.Persistence.PimDocument doc) : base(doc) {

    }

    protected CustomProjectObject(DRAVEVIO.Robotics.RobotStudio.LoadContext ctx) : this(ctx.PimDocument) {

    }

    protected internal sealed override void AfterLoad(global::RobotStudio.API.Persistence.PimDocument doc) {
      base.AfterLoad(doc);
    }

    static System.Collections.Generic.Dictionary<String, Func<LoadContext, ProjectObject>> _factories = new System.Collections.Generic.Dictionary<String, Func<LoadContext, ProjectObject>>();
    static System.Collections.Generic.Dictionary<Type, String> _typeIdMap = new System.Collections.Generic.Dictionary<Type, string>();

    public static void RegisterType(string id, Type type) {
      var oop = type.GetTypeInfo();
      // DeclaredConstructors includes non-public constructors declared on the type itself, so a
      // protected LoadContext constructor like the one below qualifies, but an inherited one does
      // not.
      var ctorInfo = (from ci in oop.DeclaredConstructors
                      where ci.GetParameters().Length == 1
                      where ci.GetParameters()[0].ParameterType == typeof(LoadContext)
                      select ci).FirstOrDefault();
      if (ctorInfo == null) {
        throw new ArgumentException("Type does not have a constructor that takes a LoadContext as parameter");
      }
      // Indexer assignment means registering the same id or type again silently replaces the
      // earlier entry instead of throwing.
      _typeIdMap[type] = id;
      // The ConstructorInfo found above is captured in the delegate, so the reflection search runs
      // once per registration and not per loaded object.
      _factories[id] = (ctx) => {
        var v = ctorInfo.Invoke(new object[] { ctx });
        return (ProjectObject)v;
      };

      PimTypeInfo.RegisterType(type);
    }

    public static void RegisterType<T>(string id) {
      RegisterType(id, typeof(T));
    }

    internal static ProjectObject PimObjectCreate(PimDocument doc, XElement elem, XNamespace ns) {
      var typeId = elem.Element(ns + "TypeId").Attribute("Value").Value;
      var ctx = new LoadContext(doc);
      Func<LoadContext, ProjectObject> factory = null;
      if (_factories.TryGetValue(typeId, out factory)) {
        return factory(ctx);
      }

      // An id with no registered factory still loads, as a DefaultCustomProjectObject. Its
      // LoadContext constructor chains to the document constructor and skips the registration
      // check in the parameterless one.
      return new DefaultCustomProjectObject(ctx);
    }

    internal void SetParent(ProjectObject parent) {
      InternalParent = parent;
    }
  }

  public class LoadContext {
    internal LoadContext(PimDocument doc) {
      this.PimDocument = doc;
    }

    internal PimDocument PimDocument { get; private set; }
  }

  internal class DefaultCustomProjectObject : CustomProjectObject {
    internal DefaultCustomProjectObject(LoadContext ctx) : base(ctx) { }
  }
}
