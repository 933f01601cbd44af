namespace JsonFx.Json
{
    /// <summary>
    /// Interface for custom serialization
    /// </summary>
    public interface IJsonSerializable
    {
        #region Methods

        /// <summary>
        /// Serializes the data.
        /// </summary>
        /// <param name="writer"></param>
        void WriteJson(JsonWriter writer);

        /// <summary>
        /// Deserializes the data.
        /// </summary>
        /// <param name="reader"></param>
        void ReadJson(JsonReader reader);

        #endregion Methods
    }
}
