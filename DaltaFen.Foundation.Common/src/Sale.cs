/*
 * Describes a sale whose extra payload is kept as an XML string along with the full name of the
 * payload's type. SetStuffing writes both fields, IsStuffingOfType compares the stored type name,
 * and GetStuffing deserializes the string without checking that name.
 */
using System;
using DaltaFen.Foundation.Common.Utils.Serialization;

namespace DaltaFen.Foundation.Common
{
    public struct Sale
    {
        public string Stuffing;
        public string StuffingType;
        public string Saler;
        public Money TotalSum;

        public bool IsStuffingOfType<T>()
        {
            return IsStuffingOfType(typeof(T));
        }

        public bool IsStuffingOfType(Type type)
        {
            return StuffingType == type.FullName;
        }

        public void SetStuffing<T>(T stuffing)
        {
            StuffingType = typeof(T).FullName;
            Stuffing = XmlSerializationHelper.XmlSerialize(stuffing);           
        }

        public T GetStuffing<T>()
        {
            return XmlSerializationHelper.XmlDeserialize<T>(Stuffing);
        }

    }
}
