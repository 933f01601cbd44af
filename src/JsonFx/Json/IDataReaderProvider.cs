/*
 * Declares a lookup that picks an IDataReader from a content-type header value.
 */
namespace JsonFx.Json
{
    public interface IDataReaderProvider
    {
        #region Methods

        IDataReader Find(string contentTypeHeader);

        #endregion Methods
    }
}
