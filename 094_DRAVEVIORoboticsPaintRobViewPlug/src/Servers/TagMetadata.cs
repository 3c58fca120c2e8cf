/*
 * Pairs a tag name with a TagType; each property can be assigned only once, and a second
 * assignment throws NotSupportedException.
 */
using System;

namespace DRAVEVIO.Robotics.Paint.RobView.PluginAPI.Servers
{
    public class TagMetadata
    {
        /// <summary>
        /// Leaves both properties unassigned, so each can still be set once afterwards.
        /// </summary>
        public TagMetadata()
        {
        }

        /// <summary>
        /// Passes TagType.Unknown on, so both properties count as assigned and neither can change
        /// later.
        /// </summary>
        public TagMetadata(string tagName)
            : this(tagName, TagType.Unknown)
        {
        }

        public TagMetadata(string tagName, TagType type)
        {
            TagName = tagName;
            Type = type;
        }

        public TagType Type
        {
            get { return _type; }
            set
            {
                // The flag decides, not the stored value, so assigning the same value again still
                // throws.
                if (_typeSet)
                    throw new NotSupportedException("Not allowed to set Type more than once");

                _type = value;
                _typeSet = true;
            }
        }

        public string TagName
        {
            get { return _tagName; }
            set
            {
                if (_tagNameSet)
                    throw new NotSupportedException("Not allowed to set Type more than once");

                _tagName = value;
                _tagNameSet = true;
            }
        }

        private string _tagName;
        private TagType _type;
        private bool _tagNameSet;
        private bool _typeSet;
    }
}
