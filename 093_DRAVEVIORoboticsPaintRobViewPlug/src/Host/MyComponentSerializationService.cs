/*
 * Implements component serialization for the designer host by passing every call on to a
 * CodeDomComponentSerializationService built on the same service container. Stores are created,
 * loaded and read by that one inner instance, so a store from CreateStore or LoadStore can be
 * given back to any of the serialize or deserialize methods. SerializeMemberAbsolute runs a
 * reflection search first, then delegates in the same way.
 */
namespace DRAVEVIO.Robotics.Paint.RobView.Plugin.UserScreens.Host
{
    using System.ComponentModel.Design;
    using System.Collections;
    using System.ComponentModel;
    using System.ComponentModel.Design.Serialization;
    using System.IO;
    using System.Collections.Generic;
    using System.Linq;
    public class MyComponentSerializationService : ComponentSerializationService
    {

        ServiceContainer serviceContainer;
        CodeDomComponentSerializationService _codeDom;

        public MyComponentSerializationService(ServiceContainer serviceContainer)
        {
            this.serviceContainer = serviceContainer;
            // The inner service gets the same container, so it resolves designer services from the
            // same place as the host.
            _codeDom = new CodeDomComponentSerializationService(serviceContainer);
        }

        public override SerializationStore CreateStore()
        {
            return _codeDom.CreateStore();
        }

        public override ICollection Deserialize(SerializationStore store)
        {
            return _codeDom.Deserialize(store);
        }

        public override ICollection Deserialize(SerializationStore store, IContainer container)
        {
            return _codeDom.Deserialize(store, container);
        }

        /// <summary>
        /// All flags are passed through unchanged, so recycled-type checks and default handling
        /// follow the CodeDom service.
        /// </summary>
        public override void DeserializeTo(SerializationStore store, IContainer container, bool validateRecycledTypes, bool applyDefaults)
        {
            _codeDom.DeserializeTo(store, container, validateRecycledTypes, applyDefaults);
        }

        public override SerializationStore LoadStore(Stream stream)
        {
            return _codeDom.LoadStore(stream);
        }

        public override void Serialize(SerializationStore store, object value)
        {
            _codeDom.Serialize(store, value);
        }

        public override void SerializeAbsolute(SerializationStore store, object value)
        {
            _codeDom.SerializeAbsolute(store, value);
        }

        public override void SerializeMember(SerializationStore store, object owningObject, MemberDescriptor member)
        {
            _codeDom.SerializeMember(store, owningObject, member);
        }

        /// <summary>
        /// Looks up the member's interfaces and stops at the first IList&lt;&gt;, but the search
        /// changes nothing; the CodeDom call below always runs. The search is empty when
        /// the owning type has no public member of that name.
        /// </summary>
        public override void SerializeMemberAbsolute(SerializationStore store, object owningObject, MemberDescriptor member)
        {
            // GetMember can return several public members with that name, such as overloads, and
            // Take(1) keeps only the first; m.GetType() is the type of that reflection object, not
            // the member's declared type.
            var type = owningObject.GetType().GetMember(member.Name).Take(1).SelectMany(m => m.GetType().GetInterfaces());
            foreach (var t in type)
            {
                if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(IList<>))
                {

                    break;
                }
            }
            // The output is exactly what the CodeDom service produces for this member.
            _codeDom.SerializeMemberAbsolute(store, owningObject, member);
        }
    }
}
