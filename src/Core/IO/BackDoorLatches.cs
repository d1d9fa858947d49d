/*
 * Two 64-bit latches that reach software instead of hardware: DelegateLatch calls its delegates
 * with the stored param, and PropertyLatch gets and sets a property of its target through
 * reflection. Each drops write access in its constructor when nothing can take a write. Each keeps
 * the last written value as its shadow, and also returns it when read access is missing (0 before
 * any write).
 */
using System;
using System.Reflection;
using Keysight.ObtPhysics.NG.Core.IO.LatchAddress;

namespace Keysight.ObtPhysics.NG.Core.IO
{
    /// <summary>
    /// A back-door latch whose reads and writes call delegates. A read without a read delegate (or of a
    /// write-only latch) gives the value last written.
    /// </summary>
    internal class DelegateLatch : Latch
    {
        private readonly BackDoorReadDelegate m_read;
        private readonly BackDoorWriteDelegate m_write;
        private readonly int m_param;
        private ulong m_written;

        public DelegateLatch(string name, BackDoorReadDelegate read, BackDoorWriteDelegate write, int param, AccessType access)
            : base(name, 64, write == null ? access & ~AccessType.W : access)
        {
            m_read = read;
            m_write = write;
            m_param = param;
        }

        protected override ulong ReadValue()
        {
            return (Access & AccessType.R) != 0 && m_read != null ? m_read(m_param) : m_written;
        }

        protected override ulong ShadowValue()
        {
            return m_written;
        }

        protected override void WriteValue(ulong value)
        {
            m_write(value, m_param);
            // Recorded only after the delegate returns, so a delegate that throws leaves the
            // earlier value as the shadow.
            m_written = value;
        }
    }

    /// <summary>
    /// A back-door latch bound to a public property of an object (bool: 1 = true; numbers by value).
    /// </summary>
    internal class PropertyLatch : Latch
    {
        private readonly PropertyInfo m_property;
        private readonly object m_target;
        private ulong m_written;

        public PropertyLatch(string name, PropertyInfo property, object target, AccessType access)
            : base(name, 64, property.CanWrite ? access : access & ~AccessType.W)
        {
            m_property = property;
            m_target = target;
        }

        protected override ulong ReadValue()
        {
            if ((Access & AccessType.R) == 0)
            {
                return m_written;
            }
            object value = m_property.GetValue(m_target);
            if (value is bool flag)
            {
                return flag ? 1UL : 0UL;
            }
            if (value is ulong wide)
            {
                return wide;
            }
            // Other types go through Convert.ToInt64 and are reinterpreted, so an int property
            // holding -1 reads as 0xFFFFFFFFFFFFFFFF. ulong is handled above because values over
            // long.MaxValue would overflow that conversion.
            return unchecked((ulong)Convert.ToInt64(value));
        }

        protected override ulong ShadowValue()
        {
            return m_written;
        }

        protected override void WriteValue(ulong value)
        {
            Type type = m_property.PropertyType;
            object converted;
            if (type == typeof(bool))
            {
                converted = value != 0;
            }
            else if (type == typeof(ulong))
            {
                converted = value;
            }
            else
            {
                // The bits are reinterpreted as long first, so writing 0xFFFFFFFFFFFFFFFF to an
                // int property sets -1. A value outside the property type's range makes
                // Convert.ChangeType throw before m_written changes.
                converted = Convert.ChangeType(unchecked((long)value), type);
            }
            m_property.SetValue(m_target, converted);
            m_written = value;
        }
    }
}
