/*
 * Declares a deserializer that reads text into an object of a requested Type and reports the
 * content type it handles.
 */
using System;
using System.IO;

namespace JsonFx.Json
{
    public interface IDataReader
    {
        #region Properties

        string ContentType
        {
            get;
        }

        #endregion Properties

        #region Methods

        object Deserialize(TextReader input, Type data);

        #endregion Methods
    }
}
