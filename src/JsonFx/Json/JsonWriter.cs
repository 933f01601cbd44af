/*
 * Writes a value as JSON text (JsonMini's Serialize) to a TextWriter.
 */
using System.IO;

namespace JsonFx.Json
{
    public class JsonWriter
    {
        private readonly TextWriter output;

        public JsonWriter(TextWriter output)
        {
            this.output = output;
        }

        public void Write(object value)
        {
            output.Write(JsonMini.Json.Serialize(value));
        }
    }
}
