using System;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// Marks the property of an address type that an attribute of the latch map sets (e.g. register="0x10").
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class XmlPropertyAttribute : Attribute
    {
        /// <summary>
        /// Must match the attribute's spelling in the latch map, e.g. "register" for
        /// register="0x10".
        /// </summary>
        public XmlPropertyAttribute(string name)
        {
            Name = name;
        }

        /// <summary>
        /// The attribute's name in the latch map.
        /// </summary>
        public string Name { get; private set; }
    }
}
