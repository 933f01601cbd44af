/*
 * Reads JSON text into a requested type: the text is parsed by JsonMini and the result converted,
 * arrays element by element and Dictionary<string, T> value by value.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

namespace JsonFx.Json
{
    public class JsonReader
    {
        public static T Deserialize<T>(string value)
        {
            object result = Convert(JsonMini.Json.Deserialize(value), typeof(T));
            return result == null ? default(T) : (T)result;
        }

        private static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
                return value;
            List<object> list = value as List<object>;
            if (type.IsArray && list != null)
            {
                Type element = type.GetElementType();
                Array array = Array.CreateInstance(element, list.Count);
                for (int i = 0; i < list.Count; i++)
                    array.SetValue(Convert(list[i], element), i);
                return array;
            }
            Dictionary<string, object> dict = value as Dictionary<string, object>;
            if (dict != null && type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>))
            {
                Type valueType = type.GetGenericArguments()[1];
                IDictionary result = (IDictionary)Activator.CreateInstance(type);
                foreach (KeyValuePair<string, object> pair in dict)
                    result[pair.Key] = Convert(pair.Value, valueType);
                return result;
            }
            return System.Convert.ChangeType(value, type, CultureInfo.InvariantCulture);
        }
    }
}
