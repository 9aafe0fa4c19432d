/*
 * Extension methods that convert a string to and from Base64 through its ASCII bytes, so non-ASCII
 * characters do not survive the round trip.
 */
using System;
using System.Text;
 
namespace EPiServer.Municipality.Web
{
    public static class Base64StringExtensions
    {
        public static string ToBase64String(this string key)
        {
            Encoding encoding = Encoding.ASCII;
            byte[] bytes = encoding.GetBytes(key);
            return Convert.ToBase64String(bytes);
        }

        public static string FromBase64String(this string key)
        {
            Encoding encoding = Encoding.ASCII;
            // Throws FormatException when key is not valid Base64.
            byte[] bytes = System.Convert.FromBase64String(key);
            return encoding.GetString(bytes);
        }
    }
}
