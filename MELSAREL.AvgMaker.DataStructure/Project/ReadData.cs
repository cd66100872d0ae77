using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;

namespace MELSAREL.AvgMaker.DataStructure.Root
{
    /// <summary>
    /// Reads, in order, what DataWritter wrote into a byte array.
    /// </summary>
    public class ReadData
    {
        private readonly byte[] data;

        private int position;

        public ReadData(byte[] data)
        {
            this.data = data;
        }

        public int ReadInt()
        {
            if (position + 4 > data.Length)
            {
                throw new EndOfStreamException();
            }
            int value = data[position] | data[position + 1] << 8 | data[position + 2] << 16 | data[position + 3] << 24;
            position += 4;
            return value;
        }

        public string ReadString()
        {
            byte[] bytes = ReadBytes();
            return bytes == null ? null : Encoding.UTF8.GetString(bytes);
        }

        /// <summary>
        /// Reads an object that DataWritter.WriteObject wrote.
        /// </summary>
        public object ReadObject()
        {
            return new ObjectReader(this).Read(typeof(object));
        }

        private byte[] ReadBytes()
        {
            int count = ReadInt();
            if (count < 0)
            {
                return null;
            }
            if (position + count > data.Length)
            {
                throw new EndOfStreamException();
            }
            byte[] bytes = new byte[count];
            Array.Copy(data, position, bytes, 0, count);
            position += count;
            return bytes;
        }

        private long ReadLong()
        {
            uint low = (uint)ReadInt();
            return (long)ReadInt() << 32 | low;
        }

        private class ObjectReader
        {
            private readonly ReadData reader;

            /// <summary>
            /// The objects read so far, by the number the writer gave them (from 1).
            /// </summary>
            private readonly List<object> objects = new List<object> { null };

            public ObjectReader(ReadData reader)
            {
                this.reader = reader;
            }

            public object Read(Type declared)
            {
                Type expected = Nullable.GetUnderlyingType(declared) ?? declared;
                if (declared.IsValueType && expected == declared)
                {
                    return ReadValue(declared);
                }
                int mark = reader.ReadInt();
                if (mark == -1)
                {
                    return null;
                }
                if (mark == -2)
                {
                    return objects[reader.ReadInt()];
                }
                string name = reader.ReadString();
                return ReadValue(string.IsNullOrEmpty(name) ? expected : FindType(name));
            }

            private object ReadValue(Type type)
            {
                if (type == typeof(string))
                {
                    return reader.ReadString();
                }
                if (type.IsEnum)
                {
                    return Enum.ToObject(type, reader.ReadInt());
                }
                if (type == typeof(int) || type == typeof(short) || type == typeof(ushort)
                    || type == typeof(byte) || type == typeof(sbyte) || type == typeof(char))
                {
                    return Convert.ChangeType(reader.ReadInt(), type);
                }
                if (type == typeof(bool))
                {
                    return reader.ReadInt() != 0;
                }
                if (type == typeof(long) || type == typeof(uint))
                {
                    return Convert.ChangeType(reader.ReadLong(), type);
                }
                if (type == typeof(ulong))
                {
                    return (ulong)reader.ReadLong();
                }
                if (type == typeof(double))
                {
                    return BitConverter.Int64BitsToDouble(reader.ReadLong());
                }
                if (type == typeof(float))
                {
                    return BitConverter.ToSingle(BitConverter.GetBytes(reader.ReadInt()), 0);
                }
                if (type == typeof(decimal))
                {
                    return decimal.Parse(reader.ReadString(), System.Globalization.CultureInfo.InvariantCulture);
                }
                if (type == typeof(DateTime))
                {
                    return DateTime.FromBinary(reader.ReadLong());
                }
                if (type.IsArray)
                {
                    Type itemType = type.GetElementType();
                    Array array = Array.CreateInstance(itemType, reader.ReadInt());
                    objects.Add(array);
                    for (int i = 0; i < array.Length; i++)
                    {
                        array.SetValue(Read(itemType), i);
                    }
                    return array;
                }
                if (typeof(IList).IsAssignableFrom(type))
                {
                    IList list = (IList)Activator.CreateInstance(type);
                    objects.Add(list);
                    Type itemType = DataWritter.ItemTypes(type)[0];
                    int count = reader.ReadInt();
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(Read(itemType));
                    }
                    return list;
                }
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    IDictionary dictionary = (IDictionary)Activator.CreateInstance(type);
                    objects.Add(dictionary);
                    Type[] itemTypes = DataWritter.ItemTypes(type);
                    int count = reader.ReadInt();
                    for (int i = 0; i < count; i++)
                    {
                        object key = Read(itemTypes[0]);
                        dictionary[key] = Read(itemTypes[1]);
                    }
                    return dictionary;
                }
                object value = FormatterServices.GetUninitializedObject(type);
                if (!type.IsValueType)
                {
                    objects.Add(value);
                }
                foreach (FieldInfo field in DataWritter.SerialFields(type))
                {
                    field.SetValue(value, Read(field.FieldType));
                }
                return value;
            }

            private static Type FindType(string name)
            {
                Type type = Type.GetType(name);
                if (type == null)
                {
                    foreach (Assembly assembly in AppDomain.CurrentDomain.GetAssemblies())
                    {
                        type = assembly.GetType(name);
                        if (type != null)
                        {
                            break;
                        }
                    }
                }
                if (type == null)
                {
                    throw new SerializationException("Unknown type " + name + ".");
                }
                return type;
            }
        }
    }

    /// <summary>
    /// Reads a file that DataWritter wrote, such as Data\Game.bin.
    /// </summary>
    public class DataReader : ReadData
    {
        public DataReader(string fileName) : base(File.ReadAllBytes(fileName))
        {
        }
    }
}
