using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace EPiServer.Municipality.Web
{
    /// <summary>
    /// Response filter that makes the page's markup valid XHTML 1.0 Strict: the attributes that
    /// Strict does not allow (name on form, language on script, target on links) are removed, and
    /// a bare ampersand in a link address, as in a page address with two query values, is written
    /// as an entity.
    /// The whole response is kept until the filter is closed, then written in the given encoding,
    /// without a byte order mark.
    /// </summary>
    public class StrictFilter : Stream
    {
        private readonly Stream _responseStream;
        private readonly Encoding _encoding;
        private readonly MemoryStream _buffer = new MemoryStream();

        private static readonly Regex FormName = new Regex("(<form\\b[^>]*?)\\s+name=\"[^\"]*\"", RegexOptions.IgnoreCase);
        private static readonly Regex ScriptLanguage = new Regex("(<script\\b[^>]*?)\\s+language=\"[^\"]*\"", RegexOptions.IgnoreCase);
        private static readonly Regex LinkTarget = new Regex("(<a\\b[^>]*?)\\s+target=\"[^\"]*\"", RegexOptions.IgnoreCase);
        private static readonly Regex Address = new Regex("\\s(href|src|action)=\"[^\"]*\"", RegexOptions.IgnoreCase);
        private static readonly Regex BareAmpersand = new Regex("&(?!#?\\w+;)");

        public StrictFilter(Stream responseStream, Encoding encoding)
        {
            _responseStream = responseStream;
            _encoding = encoding;
        }

        public override bool CanRead { get { return false; } }
        public override bool CanSeek { get { return false; } }
        public override bool CanWrite { get { return true; } }
        public override long Length { get { return _buffer.Length; } }
        public override long Position { get { return _buffer.Position; } set { throw new System.NotSupportedException(); } }

        public override void Write(byte[] buffer, int offset, int count)
        {
            _buffer.Write(buffer, offset, count);
        }

        public override void Flush()
        {
        }

        public override void Close()
        {
            string markup = _encoding.GetString(_buffer.ToArray());
            markup = FormName.Replace(markup, "$1");
            markup = ScriptLanguage.Replace(markup, "$1");
            markup = LinkTarget.Replace(markup, "$1");
            markup = Address.Replace(markup, m => BareAmpersand.Replace(m.Value, "&amp;"));

            byte[] output = _encoding.GetBytes(markup);
            _responseStream.Write(output, 0, output.Length);
            _responseStream.Close();
            base.Close();
        }

        public override int Read(byte[] buffer, int offset, int count) { throw new System.NotSupportedException(); }
        public override long Seek(long offset, SeekOrigin origin) { throw new System.NotSupportedException(); }
        public override void SetLength(long value) { throw new System.NotSupportedException(); }
    }
}
