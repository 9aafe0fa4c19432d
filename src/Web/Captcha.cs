using System.Text;
using System.Web;
using System.Web.SessionState;
using System.Security.Cryptography;

namespace EPiServer.Municipality.Web
{
    /// <summary>
    /// Captcha-support.
    /// </summary>
    public class Captcha
    {
        private readonly int _maxSize;
        private string _uniqueKey;

        /// <summary>
        /// returns an alphanumeric string if accepted every time
        /// </summary>
        public string UniqueKey
        {
            get
            {
                // The key is generated once per instance and then kept, so every read returns the
                // same value.
                if (string.IsNullOrEmpty(_uniqueKey))
                {
                    _uniqueKey = GetUniqueKey(_maxSize);
                }
                return _uniqueKey;
            }
        }

        /// <summary>
        /// Define a max size to the captcha string
        /// </summary>
        /// <param name="maxSize"></param>
        public Captcha(int maxSize)
        {
            _maxSize = maxSize;
        }

        /// <summary>
        /// returns an alphanumeric string if accepted every time
        /// </summary>
        /// <param name="maxSize"></param>
        /// <returns></returns>
        public static string GetUniqueKey(int maxSize)
        {
            //upper-case characters and some numbers
            char[] chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZ123456789".ToCharArray();
            //random bits for randomness
            byte[] data = new byte[1];
            //crypto service
            RNGCryptoServiceProvider crypto = new RNGCryptoServiceProvider();
            //initialize it
            crypto.GetNonZeroBytes(data);
            //bits that we need to the size of captcha
            data = new byte[maxSize];
            //fill with non-zero sequence of bytes starting from 1
            crypto.GetNonZeroBytes(data);
            crypto.Dispose();
            // The length is exactly maxSize; a maxSize of 0 gives an empty string, and a negative
            // maxSize throws when the array is allocated.
            StringBuilder result = new StringBuilder(maxSize);

            //for each position that we expect from the byte array we converted based on
            //our chars string
            foreach (byte b in data)
            {
                //b % chars.Length maps b to an index into chars
                result.Append(chars[b % chars.Length]);
            }

            //return the random string
            return result.ToString();
        }

    }
}
