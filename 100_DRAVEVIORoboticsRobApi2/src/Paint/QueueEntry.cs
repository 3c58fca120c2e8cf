using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{

    /// <summary>
    /// A class representing a work queue in the RAPID execution task.
    /// </summary>
    public class QueueEntry
    {
        /// <summary>
        /// Every property reads from this parsed resource on each access, so values are never
        /// cached here.
        /// </summary>
        DRAVEVIO.Robotics.RobApi2.Parser.Resource _resource = null;

        /// <summary>
        /// Constructor. Do not instantiate this class. 
        /// </summary>
        public QueueEntry(DRAVEVIO.Robotics.RobApi2.Parser.Resource resource)
        {
            _resource = resource;
        }

        /// <summary>
        /// Returns true if this is a protected queue entry. Protected queue entries are not editable
        /// by the paint operator. Instead of Delete he can use 'Kill'.
        /// </summary>
        public bool Protected
        {
            get
            {
                // Only an integer value of exactly 1 counts as protected. A missing, non-numeric
                // or other value reads as false.
                Parser.ResourceProperty property = _resource.GetResourceProperty("protected");

                int result;
                return property != null && Int32.TryParse(property.Value, out result) && result == 1;
            }
        }

        /// <summary>
        /// Returns the unique id of this queue entry.
        /// When you use AppendJob() to add a new entry, you will get this id in the returning
        /// QueueEntry, and you can this id to update or delete this entry.
        /// </summary>
        public int Id
        {
            // A missing or non-numeric id yields -1. Every int property below uses the same -1
            // fallback, so -1 cannot be told apart from a real value of -1.
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("id");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the quantity to be sprayed on this entry
        /// </summary>
        public int Quantity
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("quantity");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the program index that shall be sprayed on this entry
        /// </summary>
        public int ProgramIndex
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("program_index");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the Material id that shall be sprayed on this entry
        /// </summary>
        public int MaterialIndex
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("material_index");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the program option 1
        /// </summary>
        public int ProgramOption1
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("program_option_1");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the program option 2
        /// </summary>
        public int ProgramOption2
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("program_option_2");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the program option 3
        /// </summary>
        public int ProgramOption3
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("program_option_3");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the material option 1
        /// </summary>
        public int MaterialOption1
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("material_option_1");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the material option 2
        /// </summary>
        public int MaterialOption2
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("material_option_2");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        /// <summary>
        /// Returns the material option 3
        /// </summary>
        public int MaterialOption3
        {
            get
            {
                Parser.ResourceProperty property = _resource.GetResourceProperty("material_option_3");
                int result;

                if (property != null && Int32.TryParse(property.Value, out result))
                {
                    return result;
                }

                return -1;
            }
        }

        public override string ToString()
        {
            return $"entry:[ id:{Id}, program:{ProgramIndex}, material:{MaterialIndex}]";
        }

    }
}
