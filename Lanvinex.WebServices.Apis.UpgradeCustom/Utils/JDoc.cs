/*
 * Builds a JSON text out of a tree of named objects, arrays and string values. A caller creates
 * JObject and JElement nodes, links them under the root or under one another with JDoc's Add
 * methods, and then calls SaveToString. Write walks the tree depth first and emits items in the
 * order they were added, quoting names and values with JsonConvert.ToString. For example, a root
 * holding element ("a", "1") and an array "b" that holds one element produces {"a":"1","b":["1"]}.
 */
using System.Collections.Generic;
using System.Text;
using Newtonsoft.Json;

namespace Lanvinex.Utils {
    /// <summary>Valor texto de um objeto JSON.</summary>
    public class JElement {
        public JElement(string name, string value) {
            Name = name;
            Value = value;
        }

        public string Name { get; }

        public string Value { get; }
    }

    /// <summary>Objeto ({...}) ou vetor ([...]) JSON; dentro de um vetor os itens não levam nome.</summary>
    public class JObject {
        public JObject(string name, bool isArray) {
            Name = name;
            IsArray = isArray;
        }

        public string Name { get; }

        public bool IsArray { get; }

        /// <summary>
        /// Holds only JElement and JObject items, because JDoc's Add methods add nothing else and
        /// Write casts any non-element back to JObject.
        /// </summary>
        internal List<object> Items { get; } = new List<object>();
    }

    /// <summary>Documento JSON montado por objetos e elementos, na ordem em que são adicionados.</summary>
    public class JDoc {
        /// <summary>
        /// The root is never an array, so the output always starts with '{'; its empty name is
        /// never written.
        /// </summary>
        private readonly JObject root = new JObject(string.Empty, false);

        public void AddObject(JObject obj) => root.Items.Add(obj);

        public void AddObject(JObject parent, JObject child) => parent.Items.Add(child);

        public void AddElement(JObject obj, JElement element) => obj.Items.Add(element);

        public void SaveToString(ref string json) {
            StringBuilder builder = new StringBuilder();
            Write(root, builder);
            json = builder.ToString();
        }

        private static void Write(JObject obj, StringBuilder builder) {
            // Inside an array the names of items are skipped, which gives [..] the bare values
            // JSON expects.
            builder.Append(obj.IsArray ? '[' : '{');
            for (int i = 0; i < obj.Items.Count; i++) {
                JElement element = obj.Items[i] as JElement;
                if (i > 0) {
                    builder.Append(',');
                }
                if (!obj.IsArray) {
                    // Every value is written as a JSON string, so a number such as 10 comes out as
                    // "10".
                    builder.Append(JsonConvert.ToString(element != null ? element.Name : ((JObject)obj.Items[i]).Name)).Append(':');
                }
                if (element != null) {
                    builder.Append(JsonConvert.ToString(element.Value));
                } else {
                    Write((JObject)obj.Items[i], builder);
                }
            }
            builder.Append(obj.IsArray ? ']' : '}');
        }
    }
}
