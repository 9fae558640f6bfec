/*
 * Decodes the second dot-separated part of a token from base64url into a UTF-8 string, through one
 * lazily created shared instance.
 */
using System;
using System.Text;

namespace WinOfflineReader.Utils
{
   public class UserTokenParser
    {
        static UserTokenParser _instance;

        public static UserTokenParser Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserTokenParser();
                }
                return _instance;
            }
        }
        public string ParseUserInfoFromToken(string key)
        {
            char[] charSeparator = new char[] { '.' };
            String[] values = key.Split(charSeparator);
            // A key without a dot returns an empty string; a null key throws at Split.
            if (values.Length > 1)
            {
                String data = values[1];
                // Spaces become '+', and the URL-safe '-' and '_' become the standard '+' and '/'.
                data = data.Replace(" ", "+");
                data = data.Replace('-', '+').Replace('_', '/');
                // Padding brings the length to a multiple of four: 22 characters get '=='. A
                // remainder of 1 gets '===', which FromBase64String rejects with a
                // FormatException.
                int mod4 = data.Length % 4;
                if (mod4 > 0)
                {
                    data += new string('=', 4 - mod4);
                }
                byte[] valBase64 = Convert.FromBase64String(data);
                return System.Text.Encoding.UTF8.GetString(valBase64);
            }
            else
            {
                return "";
            }
        }
    }
}
