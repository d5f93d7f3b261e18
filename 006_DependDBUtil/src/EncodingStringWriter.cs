/*
 * A StringWriter whose Encoding property reports the encoding given to the constructor instead of
 * the UTF-16 default.
 */
using System.IO;
using System.Text;

namespace DependDB.Util
{
    public class EncodingStringWriter : StringWriter
    {
        readonly Encoding _encoding;
        public override Encoding Encoding { get { return _encoding; } }

        public EncodingStringWriter(Encoding encoding)
        {
            _encoding = encoding;            
        }
    }
}
