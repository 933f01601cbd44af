/*
 * The JSON writer that IJsonSerializable and WriteDelegate name; the game writes JSON with JsonMini.
 */
namespace JsonFx.Json
{
    public class JsonWriter
    {
    }
}
