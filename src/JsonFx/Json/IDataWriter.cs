/*
 * Declares a serializer that writes an object as text to a TextWriter and describes its output by
 * encoding, content type and file extension, so a provider can pick it.
 */
using System.IO;
using System.Text;

namespace JsonFx.Json
{
    public interface IDataWriter
    {
        #region Properties

        Encoding ContentEncoding
        {
            get;
        }

        string ContentType
        {
            get;
        }

        string FileExtension
        {
            get;
        }

        #endregion Properties

        #region Methods

        void Serialize(TextWriter output, object data);

        #endregion Methods
    }
}
