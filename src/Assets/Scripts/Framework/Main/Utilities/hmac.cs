/*
 * Computes an HMAC-MD5 of a message under a key, both read as ASCII, and returns it as lowercase
 * hex.
 */
using System.Security.Cryptography;
using System.Text;

public class hmac
{
    public static string MD5(string key, string message)
    {
        ASCIIEncoding encoding = new ASCIIEncoding();

        // ASCIIEncoding turns characters outside ASCII into '?', so such keys and messages are
        // hashed in that altered form.
        byte[] keyByte = encoding.GetBytes(key);
        byte[] messageBytes = encoding.GetBytes(message);

        HMACMD5 hmacmd5 = new HMACMD5(keyByte);
        byte[] hashmessage = hmacmd5.ComputeHash(messageBytes);        

        string hashString = ByteToString(hashmessage);

        return hashString;
    }

    public static string ByteToString(byte[] buff)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < buff.Length; i++)
        {
            // Each byte becomes two lowercase hex digits, for example 10 as 0a, so the 16-byte
            // digest gives 32 characters.
            sb.Append(buff[i].ToString("x2"));
        }
        return sb.ToString();
    }
}
