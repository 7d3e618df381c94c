/*
 * Writes values as JSON by reflection. SerializeSomething picks a writer by runtime type: scalars
 * are written directly, while dictionaries, enumerables and objects recurse with a depth budget
 * that drops by one per level of nesting. When the budget reaches zero, a marker entry keyed by
 * MaxRecursionLevelReached takes the place of the content, and a container or object with nothing
 * to write gets the same marker. Objects contribute only public instance fields. Indent adds tabs
 * and line breaks; without it none are added.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.RegularExpressions;

namespace Xamarin.InsightsCore
{
    /// <summary>
    /// A minimal reflection-based JSON writer. recursionLevel limits nesting depth; uint.MaxValue
    /// is the default and means no content is written: SerializeSomething then emits only the
    /// opening bracket of a list or dictionary, and an object is left empty.
    /// </summary>
    static class TinyJson
    {
        /// <summary>
        /// Key of the marker written in place of content cut off by the depth limit, or missing
        /// from an empty container.
        /// </summary>
        internal const string MaxRecursionLevelReached = "X-Xamarin-MaxRecursionLevelReached";

        /// <summary>
        /// A flags enum; Indent is the only option, and None writes compact output.
        /// </summary>
        [Flags]
        internal enum JsonOptions
        {
            None = 0x00,
            Indent = 0x01
        }

        #region Stylization ----------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Tabs are written only when Indent is set, so unindented output has no whitespace from
        /// these helpers; the given text, a bracket, is always written.
        /// </summary>
        static void PreStylize(ref StringBuilder builder, int indent, JsonOptions options, string preStyle = "")
        {
            // indent counts tabs, so 2 writes two tabs before the text.
            if ((options & JsonOptions.Indent) == JsonOptions.Indent)
            {
                for (int i = 0; i < indent; ++i)
                    builder.Append('\t');
            }

            builder.Append(preStyle);
        }

        /// <summary>
        /// Without Indent nothing is written, not even postStyle; every caller here passes the
        /// empty default.
        /// </summary>
        static void PostStylize(ref StringBuilder builder, JsonOptions options, string postStyle = "")
        {
            if ((options & JsonOptions.Indent) == JsonOptions.Indent)
                builder.AppendLine(postStyle);
        }
        #endregion
        #region Serialization -------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Checks run in order: string before IEnumerable, since a string is enumerable, and
        /// IDictionary before IEnumerable, since dictionaries are too. A char becomes a
        /// one-character string, and scalars ignore the depth budget. A dictionary or list passed
        /// here at level n is written by its serializer at level n-1.
        /// </summary>
        static void SerializeSomething(ref StringBuilder builder, object value, uint recursionLevel = uint.MaxValue, int indent = 0, JsonOptions options = JsonOptions.None)
        {
            if (value == null)
                builder.Append("null");
            else if (value is string || value is char)
                SerializeString(ref builder, value.ToString());
            else if (value is float)
                SerializeNumber(ref builder, (float)value);
            else if (value is double)
                SerializeNumber(ref builder, (double)value);
            else if (value is int)
                SerializeNumber(ref builder, (int)value);
            else if (value is uint)
                SerializeNumber(ref builder, (uint)value);
            else if (value is long)
                SerializeNumber(ref builder, (long)value);
            else if (value is ulong)
                SerializeNumber(ref builder, (ulong)value);
            else if (value is byte)
                SerializeNumber(ref builder, (byte)value);
            else if (value is bool)
                builder.Append(value.ToString().ToLower());
            else if (value is Enum)
                SerializeEnum(ref builder, value as Enum);
            else if (value is IDictionary)
            {
                // At zero a dictionary becomes {"X-Xamarin-MaxRecursionLevelReached": 1}.
                if (recursionLevel == uint.MaxValue)
                    builder.Append('{');
                else if (recursionLevel > 0)
                    SerializeDictionary(ref builder, value as IDictionary, recursionLevel - 1, indent, options);
                else
                {
                    builder.Append('{');
                    SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                    builder.Append(": 1}");
                }
            }
            else if (value is IEnumerable)
            {
                // At zero an enumerable is written as the same marker object, in braces, while
                // SerializeEnumerable's own zero case wraps it in brackets.
                if (recursionLevel == uint.MaxValue)
                    builder.Append('[');
                else if (recursionLevel > 0)
                    SerializeEnumerable(ref builder, value as IEnumerable, recursionLevel - 1, indent, options);
                else
                {
                    builder.Append('{');
                    SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                    builder.Append(": 1}");
                }
            }
            else
                SerializeObject(ref builder, value, recursionLevel, indent, options);
        }

        /// <summary>
        /// Only public instance fields are written, so properties do not appear, and each field
        /// value is serialized one level deeper. At level 1 an object with fields A = 1 and B =
        /// null gives {"A": 1}, because scalars ignore the budget and null fields are skipped.
        /// </summary>
        static void SerializeObject(ref StringBuilder builder, object obj, uint recursionLevel = uint.MaxValue, int indent = 0, JsonOptions options = JsonOptions.None)
        {
            if (recursionLevel == uint.MaxValue)
            {
                // At the default level the object is written as an empty {} with no fields.
                PreStylize(ref builder, indent, options, "{");
                PostStylize(ref builder, options);
            }
            else if (recursionLevel > 0)
            {
                PreStylize(ref builder, indent, options, "{");

                // Reflection does not promise an order for GetFields, so field order in the output
                // follows whatever the runtime returns.
                var fields = obj.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance);
                // A type with no public instance fields is written as the marker object.
                if (fields.Length == 0)
                {
                    SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                    builder.Append(": 1");

                    PostStylize(ref builder, options);
                    PreStylize(ref builder, indent, options, "}");
                    return;
                }

                PostStylize(ref builder, options);

                bool hadEntries = false;

                for (int i = 0; i < fields.Length; ++i)
                {
                    var field = fields[i];
                    var start = builder.Length;
                    try
                    {
                        // Null fields are skipped; a comma goes before every entry but the first.
                        if (field.GetValue(obj) != null)
                        {
                            if (hadEntries)
                                builder.Append(',');
                            PreStylize(ref builder, indent + 1, options);
                            SerializeString(ref builder, field.Name);
                            builder.Append(": ");
                            SerializeSomething(ref builder, field.GetValue(obj), recursionLevel - 1, indent + 1, options);

                            PostStylize(ref builder, options);
                            hadEntries = true;
                        }
                    }
                    catch (TargetInvocationException)
                    {
                        // A field getter that throws removes what this field wrote.
                        builder.Length = start;
                        //rollback as its malformed therefore it wouldn't deserialize properly anyway (this happens on Windows Phone, not sure why)
                        continue;
                    }
                }

                // When every field is null the marker stands in for the content, so the braces are
                // never empty at this level.
                if (!hadEntries)
                {
                    SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                    builder.Append(": 1");
                }
            }
            else
            {
                // At zero the marker replaces all fields.
                PreStylize(ref builder, indent, options, "{");
                SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                builder.Append(": 1");
                PostStylize(ref builder, options);
            }

            PreStylize(ref builder, indent, options, "}");
        }

        #region ObjectType-Specific Serializers ------------------------------------------------------------------------------------
        /// <summary>
        /// Writes the key's ToString as a quoted string, so 5 gives "5"; an empty ToString writes
        /// nothing, as in Escape.
        /// </summary>
        public static void EscapeKey(ref StringBuilder builder, object key)
        {
            Escape(ref builder, key.ToString());
        }

        /// <summary>
        /// An empty string writes nothing at all, not even quotes; a null builder is replaced, and
        /// the new one reaches the caller through ref.
        /// </summary>
        public static void Escape(ref StringBuilder builder, string str)
        {
            if (str == "")
                return;

            if (builder == null)
                builder = new StringBuilder();

            SerializeString(ref builder, str);
        }

        static void SerializeString(ref StringBuilder builder, char str)
        {
            SerializeString(ref builder, str.ToString());
        }

        /// <summary>
        /// UnsafeRelaxedJsonEscaping leaves HTML-sensitive characters such as &lt; and &amp;
        /// unescaped; a null builder is replaced and handed back through ref.
        /// </summary>
        static void SerializeString(ref StringBuilder builder, string str)
        {
            if (builder == null)
                builder = new StringBuilder();

            // The text is written between quotes, with quotes, backslashes and control characters
            // escaped.
            builder.Append("\"" + JsonEncodedText.Encode(str, JavaScriptEncoder.UnsafeRelaxedJsonEscaping) + "\"");
        }

        static void SerializeNumber(ref StringBuilder builder, float number)
        {
            if (builder == null)
                builder = new StringBuilder();

            // Numbers are written with the invariant culture's decimal point.
            builder.Append(number.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// As in the float writer, the invariant culture keeps a decimal point, so 1.5 is written
        /// as 1.5 in every locale.
        /// </summary>
        static void SerializeNumber(ref StringBuilder builder, double number)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append(number.ToString(CultureInfo.InvariantCulture));
        }

        static void SerializeNumber(ref StringBuilder builder, int number)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append(number);
        }

        static void SerializeNumber(ref StringBuilder builder, uint number)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append(number);
        }

        static void SerializeNumber(ref StringBuilder builder, long number)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append(number);
        }

        static void SerializeNumber(ref StringBuilder builder, ulong number)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append(number);
        }

        /// <summary>
        /// Writes true or false in lower case.
        /// </summary>
        static void SerializeBool(ref StringBuilder builder, bool value)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append(value.ToString().ToLower());
        }

        /// <summary>
        /// Writes the enum's name in quotes, so Severity.Warning becomes "Warning"; a combination
        /// of flags becomes one string of comma-separated names.
        /// </summary>
        static void SerializeEnum(ref StringBuilder builder, Enum value)
        {
            if (builder == null)
                builder = new StringBuilder();

            builder.Append("\"" + value + "\"");
        }

        #region Enumerables and Enumerators ----------------------------------------------------------------------------------------
        /// <summary>
        /// Items are separated by commas using a look-ahead MoveNext, so no trailing comma is
        /// written. Nested collections drop one level, while scalars and objects keep the current
        /// one. For SerializeSomething([1, [2]], 2) this method runs at 1 and the inner list at 0,
        /// giving [1,[{"X-Xamarin-MaxRecursionLevelReached": 1}]].
        /// </summary>
        static void SerializeEnumerable(ref StringBuilder builder, IEnumerable enumerator, uint recursionLevel = uint.MaxValue, int indent = 0, JsonOptions options = JsonOptions.None)
        {
            if (recursionLevel == uint.MaxValue)
            {
                // At the default level only the brackets are written, giving [].
                PreStylize(ref builder, indent, options, "[");
                PostStylize(ref builder, options);
            }
            else if (recursionLevel > 0)
            {
                PreStylize(ref builder, indent, options, "[");
                PostStylize(ref builder, options);

                var it = enumerator.GetEnumerator();
                bool hadEntries = false;
                bool next = it.MoveNext();

                while (next)
                {
                    hadEntries = true;

                    PreStylize(ref builder, indent + 1, options);

                    if (it.Current == null)
                        builder.Append("null");
                    else if (it.Current is IEnumerable && !(it.Current is string))
                        SerializeEnumerable(ref builder, it.Current as IEnumerable, recursionLevel - 1, indent, options);
                    else if (it.Current is IEnumerator)
                        SerializeEnumerable(ref builder, new EnumeratorTouch((it.Current as IEnumerator)), recursionLevel - 1, indent, options);
                    else
                        SerializeSomething(ref builder, it.Current, recursionLevel, indent + 1, options);

                    next = it.MoveNext();
                    if (next)
                        builder.Append(',');

                    PostStylize(ref builder, options);
                }

                // An empty collection holds just the quoted marker string,
                // ["X-Xamarin-MaxRecursionLevelReached"], without the ": 1".
                if (!hadEntries)
                    SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
            }
            else
            {
                // At level zero the marker object is written inside the brackets.
                PreStylize(ref builder, indent, options, "[{");
                SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                builder.Append(": 1}");
                PostStylize(ref builder, options);
            }
            // The closing bracket is written at every level.
            PreStylize(ref builder, indent, options, "]");
        }
        #endregion

        #region Dictionaries ---------------------------------------------------------------------------------------------------------
        /// <summary>
        /// Works like SerializeEnumerable, but with "key": value entries. Keys are written as
        /// strings, so key 5 becomes "5", and a nested dictionary or list drops one level.
        /// SerializeSomething({"a": {"b": 1}}, 2) gives {"a":
        /// {"X-Xamarin-MaxRecursionLevelReached": 1}}.
        /// </summary>
        static void SerializeDictionary(ref StringBuilder builder, IDictionary dictionary, uint recursionLevel = uint.MaxValue, int indent = 0, JsonOptions options = JsonOptions.None)
        {
            if (recursionLevel == uint.MaxValue)
            {
                PreStylize(ref builder, indent, options, "{");
                PostStylize(ref builder, options);
            }
            else if (recursionLevel > 0)
            {
                PreStylize(ref builder, indent, options, "{");
                PostStylize(ref builder, options);

                var it = dictionary.GetEnumerator();
                bool hadEntries = false;
                bool next = it.MoveNext();

                while (next)
                {
                    hadEntries = true;

                    var value = it.Value;
                    PreStylize(ref builder, indent + 1, options);
                    SerializeString(ref builder, it.Key + "");
                    builder.Append(": ");

                    if (value == null)
                        builder.Append("null");
                    else if (value is IDictionary)
                        SerializeDictionary(ref builder, value as IDictionary, recursionLevel - 1, indent, options);
                    else if (value is IEnumerable && !(value is string))
                        SerializeEnumerable(ref builder, value as IEnumerable, recursionLevel - 1, indent, options);
                    else if (value is IEnumerator)
                        SerializeEnumerable(ref builder, new EnumeratorTouch((value as IEnumerator)), recursionLevel - 1, indent, options);
                    else
                        SerializeSomething(ref builder, value, recursionLevel, indent + 1, options);

                    next = it.MoveNext();
                    if (next)
                        builder.Append(',');

                    PostStylize(ref builder, options);
                }

                // An empty dictionary gets the marker entry, so it is written as
                // {"X-Xamarin-MaxRecursionLevelReached": 1}.
                if (!hadEntries)
                {
                    SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                    builder.Append(": 1");
                }
            }
            else
            {
                PreStylize(ref builder, indent, options, "{");
                SerializeString(ref builder, TinyJson.MaxRecursionLevelReached);
                builder.Append(": 1");
                PostStylize(ref builder, options);
            }
            PreStylize(ref builder, indent, options, "}");
        }
        #endregion
        #endregion
        #endregion

        static readonly IDictionary<Regex, Regex> ignorableClassKeysRegexes = new Dictionary<Regex, Regex>();
    }
}
