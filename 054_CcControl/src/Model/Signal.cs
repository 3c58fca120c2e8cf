/*
 * A named signal with no SetTmSignal list of its own. Indexing and enumeration ask the parent
 * CcRoutine for each SetTmSignal whose Signal is this exact instance, and they build a new list on
 * every call. A rename therefore leaves all entries matched.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace CcControl.Model
{
    public class Signal : IEnumerable<SetTmSignal>
    {       
        string _deviceName;
        CcRoutine _parent;
        public Signal( string deviceName, CcRoutine ccRoutine)
        {            
            _deviceName = deviceName;
            _parent = ccRoutine;
        }

        public CcRoutine Parent
        {
            get
            {
                return _parent;
            }
        }

        public SetTmSignal this[int index]
        {
            get
            {
                return GetList()[index];
            }
        }

        public string Name
        {
            get
            {
                return _deviceName;
            }
            set
            {
                _deviceName = value;
            }                
        }

        private List<SetTmSignal> GetList()
        {
            // Both sides are cast to object, so the match is by reference and not by any
            // overloaded equality.
            return _parent.GetSetTmSignals((x) => (object)x.Signal == (object)this).ToList();
        }

        public IEnumerator<SetTmSignal> GetEnumerator()
        {            
            return GetList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {            
            return GetList().GetEnumerator();
        }
    }
}
