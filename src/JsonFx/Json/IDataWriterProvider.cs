/*
 * Declares how to choose an IDataWriter, either by file extension or by accept and content-type
 * headers, with a default writer to fall back on.
 */
namespace JsonFx.Json
{
    public interface IDataWriterProvider
    {
        #region Properties

        IDataWriter DefaultDataWriter
        {
            get;
        }

        #endregion Properties

        #region Methods

        IDataWriter Find(string extension);

        IDataWriter Find(string acceptHeader, string contentTypeHeader);

        #endregion Methods
    }
}
