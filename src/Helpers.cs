/*
 * Turns objects into Base64 text and back with BinaryFormatter, using a binder that limits which
 * types deserialization may resolve.
 */
using UnityEngine;

using System;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.IO;

public class Helpers : MonoBehaviour
{
    public static class BinaryFormatterExtensions
    {
        public static string SerializeToString<T>(T value)
        {
            BinaryFormatter bf = new BinaryFormatter();
            using (var ms = new MemoryStream())
            {
                bf.Serialize(ms, value);
                ms.Flush();
                // The whole serialized stream is returned as one Base64 string.
                return Convert.ToBase64String(ms.ToArray());
            }
        }

        public static T DeserializeFromString<T>(string data)
        {
            BinaryFormatter bf = new BinaryFormatter();
            // The binder must be set before Deserialize so that every type named in the data
            // passes through it.
            bf.Binder = new RestrictedBinder();
            // Input that is not valid Base64 throws here, and data of another type fails at the
            // cast.
            byte[] bytes = Convert.FromBase64String(data);
            using (var ms = new MemoryStream(bytes))
            {
                return (T)bf.Deserialize(ms);
            }
        }

        // Only lets the game's own types, plain values and standard collections be rebuilt.
        sealed class RestrictedBinder : SerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // An unresolvable name yields null and is rejected the same way as a disallowed
                // type.
                Type type = Type.GetType(typeName + ", " + assemblyName);
                if (type == null || !IsAllowed(type))
                {
                    throw new SerializationException("Type not allowed: " + typeName);
                }
                return type;
            }

            /// <summary>
            /// Delegates are refused. Arrays are judged by their element type, so int[][] reduces
            /// to int. Generic types need every argument allowed before the definition itself is
            /// checked; for example, List&lt;string&gt; passes because string and List&lt;&gt; are
            /// both accepted.
            /// </summary>
            static bool IsAllowed(Type type)
            {
                if (typeof(Delegate).IsAssignableFrom(type))
                    return false;
                if (type.IsArray)
                    return IsAllowed(type.GetElementType());
                if (type.IsGenericType)
                {
                    foreach (Type argument in type.GetGenericArguments())
                    {
                        if (!IsAllowed(argument))
                            return false;
                    }
                    type = type.GetGenericTypeDefinition();
                }
                // Types from the same assembly as Helpers are accepted.
                if (type.Assembly == typeof(Helpers).Assembly)
                    return true;
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal)
                    || type == typeof(DateTime) || type == typeof(TimeSpan) || type == typeof(Guid))
                    return true;
                return type.Namespace == "System.Collections.Generic";
            }
        }
    }
}
