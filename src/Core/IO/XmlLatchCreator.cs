using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// The address types a latch map may name: every non-abstract Address type of a scanned assembly
    /// with a public constructor taking the device session (object).
    /// </summary>
    public class AddressConverterScanner
    {
        private readonly Dictionary<string, ConstructorInfo> m_constructors = new Dictionary<string, ConstructorInfo>(StringComparer.Ordinal);

        /// <summary>
        /// Adds the assembly's address types, by name and by full name.
        /// </summary>
        public void Scan(Assembly assembly)
        {
            Type[] types;
            try
            {
                // A type that fails to load is null in ex.Types; the others are still scanned.
                types = assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException ex)
            {
                types = ex.Types.Where(t => t != null).ToArray();
            }
            lock (m_constructors)
            {
                foreach (Type type in types)
                {
                    if (type.IsAbstract || !typeof(Address).IsAssignableFrom(type))
                    {
                        continue;
                    }
                    // Only a public instance constructor taking exactly one object is found; types
                    // without one are left out silently.
                    ConstructorInfo ctor = type.GetConstructor(new[] { typeof(object) });
                    if (ctor != null)
                    {
                        // Both keys are kept; a later type with the same short name replaces the
                        // earlier one's entry.
                        m_constructors[type.Name] = ctor;
                        m_constructors[type.FullName] = ctor;
                    }
                }
            }
        }

        /// <summary>
        /// A new address of the named type for the session; null when no scanned assembly has the type.
        /// </summary>
        internal Address Create(string typeName, object session)
        {
            ConstructorInfo ctor;
            lock (m_constructors)
            {
                if (!m_constructors.TryGetValue(typeName, out ctor))
                {
                    return null;
                }
            }
            // Invoked outside the lock; an exception from the constructor comes wrapped in
            // TargetInvocationException.
            return (Address)ctor.Invoke(new[] { session });
        }
    }

    /// <summary>
    /// Creates the latches of a latch map for one device instance. The map, one line per element:
    /// <code>
    /// &lt;Latches type="RFHeadAddress"&gt;
    ///   &lt;Address id="r100" register="0x100" access="RW" size="32" /&gt;
    ///   &lt;Latch name="RH EN_P12" address="r100" bit="0" width="1" access="RW" /&gt;
    /// &lt;/Latches&gt;
    /// </code>
    /// Address: id (unique in the map), type (default: the root's), access and size (bits) optional; every other
    /// attribute sets the type's property marked [XmlProperty(name)] (a HexStringContainer).
    /// Latch: name (the instance's "_id" is appended), address (an id), bit (default 0), width (default 1),
    /// access (default: the address's).
    /// </summary>
    public static class XmlLatchCreator
    {
        private static readonly AddressConverterScanner m_scanner = new AddressConverterScanner();

        /// <summary>
        /// The address types known to the creator.
        /// </summary>
        public static AddressConverterScanner Sac
        {
            get { return m_scanner; }
        }

        /// <summary>
        /// The latches of the map for the device; faults of the map go to errList and their elements are skipped.
        /// </summary>
        internal static List<Latch> CreateLatches(XElement root, MultiDeviceParserInfo device, List<string> errList)
        {
            string defaultType = (string)root.Attribute("type");
            string suffix = "_" + device.id.ToString(CultureInfo.InvariantCulture);
            Dictionary<string, Address> addresses = new Dictionary<string, Address>(StringComparer.Ordinal);
            List<Latch> latches = new List<Latch>();

            // Elements are taken in document order, so an Address must come before the latches
            // that name it.
            foreach (XElement element in root.Elements())
            {
                try
                {
                    if (element.Name.LocalName == "Address")
                    {
                        string id = Required(element, "id");
                        if (addresses.ContainsKey(id))
                        {
                            throw new FormatException("address " + id + " defined twice");
                        }
                        // A duplicate id throws and the first definition stays. A failing Address
                        // leaves its id undefined, so its latches fail as unknown too.
                        addresses[id] = CreateAddress(element, (string)element.Attribute("type") ?? defaultType, device.ioSession);
                    }
                    else if (element.Name.LocalName == "Latch")
                    {
                        latches.Add(CreateLatch(element, addresses, suffix, device.latchLockGroup));
                    }
                    else
                    {
                        throw new FormatException("unknown element " + element.Name.LocalName);
                    }
                }
                catch (Exception ex)
                {
                    // Each faulty element is logged and skipped; the rest of the map still builds.
                    // LineNumber is 0 unless the document was loaded with line info.
                    errList.Add(string.Format("Latch map line {0}: {1}", ((IXmlLineInfo)element).LineNumber, ex.Message));
                }
            }
            return latches;
        }

        private static Address CreateAddress(XElement element, string typeName, object session)
        {
            if (typeName == null)
            {
                throw new FormatException("address without a type");
            }
            Address address = m_scanner.Create(typeName, session);
            if (address == null)
            {
                throw new FormatException("unknown address type " + typeName);
            }
            // Attributes are applied in document order; any one the type does not mark with
            // XmlProperty throws and drops the whole address.
            foreach (XAttribute attribute in element.Attributes())
            {
                string name = attribute.Name.LocalName;
                if (name == "id" || name == "type")
                {
                    continue;
                }
                if (name == "access")
                {
                    address.Access = ParseAccess(attribute.Value);
                }
                else if (name == "size")
                {
                    // Parsed with the invariant culture; a non-number throws FormatException.
                    address.Size = int.Parse(attribute.Value, CultureInfo.InvariantCulture);
                }
                else
                {
                    SetXmlProperty(address, name, attribute.Value);
                }
            }
            return address;
        }

        private static Latch CreateLatch(XElement element, Dictionary<string, Address> addresses, string suffix, object lockGroup)
        {
            string name = Required(element, "name");
            string addressId = Required(element, "address");
            Address address;
            if (!addresses.TryGetValue(addressId, out address))
            {
                throw new FormatException(name + ": unknown address " + addressId);
            }
            // A bit or width that is not an integer throws FormatException here.
            int bit = (int?)element.Attribute("bit") ?? 0;
            int width = (int?)element.Attribute("width") ?? 1;
            string accessText = (string)element.Attribute("access");
            AccessType access = accessText == null ? address.Access : ParseAccess(accessText);
            // Example: bit 30 with width 4 on a 32-bit address ends at bit 33 and is rejected.
            if (bit < 0 || width < 1 || bit + width > address.Size)
            {
                throw new FormatException(string.Format("{0}: bits {1}..{2} outside the {3}-bit address {4}", name, bit, bit + width - 1, address.Size, addressId));
            }
            // The latch may claim only bits of the address's access: RW on an R address leaves W
            // and is rejected.
            if ((access & ~address.Access) != 0)
            {
                throw new FormatException(name + ": access " + access + " beyond the address's " + address.Access);
            }
            return new Latch(name + suffix, address, bit, width, access, lockGroup);
        }

        private static void SetXmlProperty(Address address, string name, string text)
        {
            // Public properties only; the first whose XmlProperty name matches, compared
            // case-sensitively. A setter alone is enough.
            PropertyInfo property = address.GetType().GetProperties()
                .FirstOrDefault(p => p.GetCustomAttributes<XmlPropertyAttribute>().Any(a => a.Name == name));
            if (property == null)
            {
                throw new FormatException(address.GetType().Name + " has no attribute " + name);
            }
            property.SetValue(address, new HexStringContainer(text));
        }

        private static AccessType ParseAccess(string text)
        {
            AccessType access;
            // TryParse here is case-sensitive and takes numbers and comma lists: "3" and "R, W"
            // give RW, while "0" or "4" parse but are not defined and are rejected.
            if (!Enum.TryParse(text, out access) || !Enum.IsDefined(typeof(AccessType), access))
            {
                throw new FormatException("unknown access " + text);
            }
            return access;
        }

        private static string Required(XElement element, string name)
        {
            string value = (string)element.Attribute(name);
            // An empty attribute counts as missing.
            if (string.IsNullOrEmpty(value))
            {
                throw new FormatException(element.Name.LocalName + " without " + name);
            }
            return value;
        }
    }
}
