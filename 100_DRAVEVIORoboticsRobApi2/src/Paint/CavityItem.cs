/*
 * Wraps one parsed cavity resource and turns its named properties into typed values, looking each
 * one up again on every property read. A missing property yields -1 for the numbers and an empty
 * string for the text fields; ToString joins all five into one line.
 */
using DRAVEVIO.Robotics.RobApi2.Parser;
using System;

namespace DRAVEVIO.Robotics.RobApi2.Paint
{
    /// <summary>
    /// Cavity
    /// </summary>
    public class CavityItem
    {
        private Resource _resource;
        public CavityItem(Resource resource)
        {
            _resource = resource;
        }

        /// <summary>
        /// Number of the cavity, ex: 1
        /// </summary>
        public int No
        {
            get
            {
                // The lookup runs on every read, so callers that read No repeatedly, such as the
                // filter in Cavity.GetCavityEntryAsync, repeat it.
                ResourceProperty noProp = _resource.GetResourceProperty("no");
                {
                    int no;
                    // Text like "7" gives 7; a missing property or text that is not an integer,
                    // such as "abc", gives -1.
                    if (noProp != null && Int32.TryParse(noProp.Value, out no))
                    {
                        return no;
                    }
                }
                // This fallback matches no real cavity number, so filtering by number never
                // selects an unparseable entry unless -1 itself is asked for.
                return -1;
            }
        }

        /// <summary>
        /// Name of the cavity, ex: gun2
        /// </summary>
        public string Name
        {
            get
            {
                ResourceProperty nameProp = _resource.GetResourceProperty("name");
                {
                    if (nameProp != null)
                    {
                        return nameProp.Value;
                    }
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// Material used in the cavity, ex: 3
        /// </summary>
        public int Material
        {
            get
            {
                ResourceProperty matProp = _resource.GetResourceProperty("material");
                {
                    int mat;
                    // Like No, a value that is missing or not an integer reads as -1.
                    if (matProp != null && Int32.TryParse(matProp.Value, out mat))
                    {
                        return mat;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// How many times the cavity has been cleaned, ex: 0
        /// </summary>
        public int Cleaned
        {
            get
            {
                ResourceProperty cleanedProp = _resource.GetResourceProperty("cleaned");
                {
                    int cleaned;
                    // The same -1 fallback applies here, so -1 is not a real count.
                    if (cleanedProp != null && Int32.TryParse(cleanedProp.Value, out cleaned))
                    {
                        return cleaned;
                    }
                }
                return -1;
            }
        }

        /// <summary>
        /// Built in sequence in the cavity, ex: PAINTT,COREA,BENCHB
        /// </summary>
        public string Sequence
        {
            get
            {
                ResourceProperty seqProp = _resource.GetResourceProperty("sequence");
                {
                    if (seqProp != null)
                    {
                        return seqProp.Value;
                    }
                }
                return string.Empty;
            }
        }

        public override string ToString()
        {
            // Reads all five getters, so each property is looked up again.
            return string.Format("item:[ no:{0}, name:{1}, material:{2}, cleaned:{3}, sequence:{4} ]",
                                 No, Name, Material, Cleaned, Sequence);
        }
    }
}
