// Stand-in for UnityEngine's JsonUtility (Unity is not available here): maps JSON to the fields Unity would serialize, using System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        public static T FromJson<T>(string json) => (T)FromJson(json, typeof(T));

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (type.IsAbstract || IsUnityObject(type))
                throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            object obj = CreateInstance(type);
            Populate(Parse(json), obj);
            return obj;
        }

        static JsonElement Parse(string json)
        {
            JsonElement root;
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json)) root = doc.RootElement.Clone();
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
            if (root.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
            return root;
        }

        static bool IsUnityObject(Type t)
        {
            for (; t != null; t = t.BaseType) if (t.FullName == "UnityEngine.Object") return true;
            return false;
        }

        static object CreateInstance(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            try { return Activator.CreateInstance(t, true); }
            catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
        }

        // Fields Unity serializes: public or [SerializeField], not static/const/readonly/[NonSerialized]; base classes first.
        static List<FieldInfo> SerializedFields(Type type)
        {
            var chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            var result = new List<FieldInfo>();
            foreach (Type t in chain)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Auto-property backing fields are skipped here even when marked [field:
                    // SerializeField]. Unity serializes those fields under their
                    // compiler-generated names.
                    if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsDefined(typeof(CompilerGeneratedAttribute), false)) continue;
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) continue;
                    if (!IsSupported(f.FieldType)) continue;
                    result.Add(f);
                }
            return result;
        }

        static bool IsSupported(Type t)
        {
            if (t.IsPrimitive || t == typeof(string) || t.IsEnum) return t != typeof(IntPtr) && t != typeof(UIntPtr);
            if (IsUnityObject(t)) return false;
            Type elem = ElementType(t);
            if (elem != null) return ElementType(elem) == null && IsSupported(elem); // Unity does not serialize nested collections
            if (t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t)) return false;
            if (t.Namespace != null && (t.Namespace == "System" || t.Namespace.StartsWith("System."))) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) || t.Namespace == "UnityEngine";
        }

        static Type ElementType(Type t)
        {
            if (t.IsArray) return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return t.GetGenericArguments()[0];
            return null;
        }

        static void Populate(JsonElement obj, object target)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (!obj.TryGetProperty(f.Name, out JsonElement value)) continue; // missing: keep the constructor's value
                if (TryConvert(value, f.FieldType, f.GetValue(target), out object converted)) f.SetValue(target, converted);
            }
        }

        // Values of the wrong JSON kind leave the field untouched.
        static bool TryConvert(JsonElement v, Type t, object existing, out object result)
        {
            result = null;
            if (t == typeof(string))
            {
                if (v.ValueKind == JsonValueKind.String) result = v.GetString();
                else if (v.ValueKind == JsonValueKind.Null) result = "";
                else if (v.ValueKind == JsonValueKind.Number || v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) result = v.GetRawText();
                else return false;
                return true;
            }
            if (t == typeof(bool))
            {
                if (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) { result = v.GetBoolean(); return true; }
                if (v.ValueKind == JsonValueKind.Number) { result = v.GetDouble() != 0.0; return true; }
                return false;
            }
            if (t.IsPrimitive || t.IsEnum)
            {
                if (v.ValueKind != JsonValueKind.Number) return false;
                Type nt = t.IsEnum ? Enum.GetUnderlyingType(t) : t;
                object n;
                try
                {
                    if (nt == typeof(float)) n = (float)v.GetDouble();
                    else if (nt == typeof(double)) n = v.GetDouble();
                    else if (nt == typeof(char)) n = (char)v.GetDouble();
                    else if (v.TryGetInt64(out long l)) n = Convert.ChangeType(l, nt, CultureInfo.InvariantCulture);
                    else if (v.TryGetUInt64(out ulong ul)) n = Convert.ChangeType(ul, nt, CultureInfo.InvariantCulture);
                    else n = Convert.ChangeType(Math.Truncate(v.GetDouble()), nt, CultureInfo.InvariantCulture);
                }
                catch (OverflowException) { return false; }
                result = t.IsEnum ? Enum.ToObject(t, n) : n;
                return true;
            }
            Type elem = ElementType(t);
            if (elem != null)
            {
                if (v.ValueKind != JsonValueKind.Array && v.ValueKind != JsonValueKind.Null) return false;
                var items = new List<object>();
                if (v.ValueKind == JsonValueKind.Array)
                    foreach (JsonElement e in v.EnumerateArray())
                        items.Add(TryConvert(e, elem, null, out object item) ? item : (elem.IsValueType ? Activator.CreateInstance(elem) : elem == typeof(string) ? "" : CreateInstance(elem)));
                if (t.IsArray)
                {
                    Array arr = Array.CreateInstance(elem, items.Count);
                    for (int i = 0; i < items.Count; i++) arr.SetValue(items[i], i);
                    result = arr;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(t);
                    foreach (object item in items) list.Add(item);
                    result = list;
                }
                return true;
            }
            // Nested serializable class or struct; Unity never leaves these null.
            if (v.ValueKind != JsonValueKind.Object && v.ValueKind != JsonValueKind.Null) return false;
            object nested = existing ?? CreateInstance(t);
            if (v.ValueKind == JsonValueKind.Object) Populate(v, nested);
            result = nested;
            return true;
        }
    }
}
