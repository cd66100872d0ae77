using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace MELSAREL.AvgMaker.DataStructure.Root
{
    /// <summary>
    /// Writes the project's binary files (Data\*.bin, Font\*.list, Font\*.xfi) into a byte list:
    /// integers as 4 bytes, lowest byte first; strings as their byte count followed by their
    /// bytes (UTF-8, or UTF-16 for WriteUString; a null string has the count -1).
    /// ReadData reads the same format back.
    /// </summary>
    public static class DataWritter
    {
        /// <summary>
        /// The fields of each type written so far, in the order they are written.
        /// </summary>
        private static readonly Dictionary<Type, List<FieldInfo>> fieldCache = new Dictionary<Type, List<FieldInfo>>();

        /// <returns>the number of bytes written</returns>
        public static int WriteInt(List<byte> list, int value)
        {
            list.Add((byte)value);
            list.Add((byte)(value >> 8));
            list.Add((byte)(value >> 16));
            list.Add((byte)(value >> 24));
            return 4;
        }

        /// <returns>the number of bytes written</returns>
        public static int WriteString(List<byte> list, string value)
        {
            return WriteBytes(list, value == null ? null : Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// Writes the string in UTF-16, two bytes a character.
        /// </summary>
        /// <returns>the number of bytes written</returns>
        public static int WriteUString(List<byte> list, string value)
        {
            return WriteBytes(list, value == null ? null : Encoding.Unicode.GetBytes(value));
        }

        /// <summary>
        /// Removes the last size bytes, e.g. an entry whose writing failed half way.
        /// </summary>
        public static void DeleteData(List<byte> list, int size)
        {
            list.RemoveRange(list.Count - size, size);
        }

        public static byte[] ListToByte(List<byte> list)
        {
            return list.ToArray();
        }

        public static void WriteFile(byte[] data, string fileName)
        {
            File.WriteAllBytes(fileName, data);
        }

        /// <summary>
        /// Writes an object and everything it holds: its type where the place it is stored in
        /// does not give it, then its serializable fields in declaration order (those of its
        /// base classes first); lists, arrays and dictionaries as their count and items.
        /// An object met a second time is written as a reference to the first.
        /// ReadData.ReadObject reads it back.
        /// </summary>
        public static void WriteObject(List<byte> list, object value)
        {
            new ObjectWriter(list).Write(value, typeof(object));
        }

        private static int WriteBytes(List<byte> list, byte[] bytes)
        {
            if (bytes == null)
            {
                return WriteInt(list, -1);
            }
            WriteInt(list, bytes.Length);
            list.AddRange(bytes);
            return 4 + bytes.Length;
        }

        private static void WriteLong(List<byte> list, long value)
        {
            WriteInt(list, (int)value);
            WriteInt(list, (int)(value >> 32));
        }

        /// <summary>
        /// The fields an object is written with, in the order they are written.
        /// </summary>
        internal static List<FieldInfo> SerialFields(Type type)
        {
            lock (fieldCache)
            {
                if (fieldCache.TryGetValue(type, out List<FieldInfo> cached))
                {
                    return cached;
                }
            }
            List<FieldInfo> fields = new List<FieldInfo>();
            if (type.BaseType != null && type.BaseType != typeof(object) && type.BaseType != typeof(ValueType))
            {
                fields.AddRange(SerialFields(type.BaseType));
            }
            fields.AddRange(type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                .Where(f => !f.IsNotSerialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                .OrderBy(f => f.MetadataToken));
            lock (fieldCache)
            {
                fieldCache[type] = fields;
            }
            return fields;
        }

        /// <summary>
        /// The element type of a list or array type, and the key and value types of a dictionary type.
        /// </summary>
        internal static Type[] ItemTypes(Type type)
        {
            if (type.IsArray)
            {
                return new[] { type.GetElementType() };
            }
            Type generic = type.GetInterfaces().Concat(new[] { type })
                .FirstOrDefault(i => i.IsGenericType && (i.GetGenericTypeDefinition() == typeof(IDictionary<,>) || i.GetGenericTypeDefinition() == typeof(IList<>)));
            if (generic != null)
            {
                return generic.GetGenericArguments();
            }
            return new[] { typeof(object), typeof(object) };
        }

        private class ObjectWriter
        {
            private readonly List<byte> list;

            private readonly ObjectIDGenerator ids = new ObjectIDGenerator();

            public ObjectWriter(List<byte> list)
            {
                this.list = list;
            }

            /// <param name="declared">the type of the place the value is stored in</param>
            public void Write(object value, Type declared)
            {
                Type expected = Nullable.GetUnderlyingType(declared) ?? declared;
                if (declared.IsValueType && expected == declared)
                {
                    WriteValue(value, declared);
                    return;
                }
                if (value == null)
                {
                    WriteInt(list, -1);
                    return;
                }
                Type type = value.GetType();
                if (!type.IsValueType && !(value is string))
                {
                    long id = ids.GetId(value, out bool first);
                    if (!first)
                    {
                        WriteInt(list, -2);
                        WriteInt(list, (int)id);
                        return;
                    }
                }
                WriteInt(list, 0);
                WriteString(list, type == expected ? "" : TypeName(type));
                WriteValue(value, type);
            }

            private void WriteValue(object value, Type type)
            {
                if (type == typeof(string))
                {
                    WriteString(list, (string)value);
                }
                else if (type.IsEnum || type == typeof(int) || type == typeof(short) || type == typeof(ushort)
                    || type == typeof(byte) || type == typeof(sbyte) || type == typeof(char))
                {
                    WriteInt(list, Convert.ToInt32(value));
                }
                else if (type == typeof(bool))
                {
                    WriteInt(list, (bool)value ? 1 : 0);
                }
                else if (type == typeof(long) || type == typeof(uint))
                {
                    WriteLong(list, Convert.ToInt64(value));
                }
                else if (type == typeof(ulong))
                {
                    WriteLong(list, (long)(ulong)value);
                }
                else if (type == typeof(double))
                {
                    WriteLong(list, BitConverter.DoubleToInt64Bits((double)value));
                }
                else if (type == typeof(float))
                {
                    WriteInt(list, BitConverter.ToInt32(BitConverter.GetBytes((float)value), 0));
                }
                else if (type == typeof(decimal))
                {
                    WriteString(list, ((decimal)value).ToString(System.Globalization.CultureInfo.InvariantCulture));
                }
                else if (type == typeof(DateTime))
                {
                    WriteLong(list, ((DateTime)value).ToBinary());
                }
                else if (type.IsArray || value is IList)
                {
                    Type itemType = ItemTypes(type)[0];
                    IList items = (IList)value;
                    WriteInt(list, items.Count);
                    foreach (object item in items)
                    {
                        Write(item, itemType);
                    }
                }
                else if (value is IDictionary)
                {
                    Type[] itemTypes = ItemTypes(type);
                    IDictionary items = (IDictionary)value;
                    WriteInt(list, items.Count);
                    foreach (DictionaryEntry entry in items)
                    {
                        Write(entry.Key, itemTypes[0]);
                        Write(entry.Value, itemTypes[1]);
                    }
                }
                else if (type.IsSerializable)
                {
                    foreach (FieldInfo field in SerialFields(type))
                    {
                        Write(field.GetValue(value), field.FieldType);
                    }
                }
                else
                {
                    throw new SerializationException(type.FullName + " is not serializable.");
                }
            }

            private static string TypeName(Type type)
            {
                return type.Assembly == typeof(DataWritter).Assembly || type.Assembly == typeof(object).Assembly
                    ? type.FullName
                    : type.AssemblyQualifiedName;
            }
        }
    }
}
