/*
 * Produces request signatures from a table of parameters. BuildSigBase flattens the table into one
 * string by sorting keys and joining each key with its value. GetSig appends a fixed
 * nine-character secret and returns the lowercase hex MD5 of the result, while GetSigV3 puts a URL
 * path in front and uses the same secret as the key for hmac.MD5.
 */
using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

/*
 * generates a security string, which must accompany any valid request - a fussy signature failing means no connection to the servers, no leaderboards etc.
 **/

public class R2Signature
{
    public R2Signature()
    {
    }

    public static string GetSig(Hashtable table)
    {
        string sig_base = BuildSigBase(table);

        return GetSigFast(sig_base);
    }

    public static string GetSigV3(string urlPath, Hashtable table)
    {
        string sigBase = urlPath + BuildSigBase(table);

        String secret = String.Empty;
        for (int i = 0; i < 9; ++i)
        {
            secret += GetSuffix(i);
        }

        return hmac.MD5(secret, sigBase);
    }

    public static string GetSigFast(string sig_base)
    {
        for (int i = 0; i < 9; i++)
        {
            sig_base += GetSuffix(i);
        }

        string md5_sig = Md5Sum(sig_base);
        return md5_sig;
    }

    public static string BuildSigBase(object value)
    {
        string sig_base = string.Empty;
        if (value is Hashtable)
        {
            Hashtable hash_table = value as Hashtable;
            string[] keys = new string[hash_table.Keys.Count];
            // Keys must all be strings, because CopyTo into a string array fails on any other key
            // type.
            hash_table.Keys.CopyTo(keys, 0);
            Array.Sort(keys);
            foreach (string key in keys)
            {
                // Nested tables recurse, so {"b": true, "a": 5} flattens to "a5btrue".
                sig_base += key + BuildSigBase(hash_table[key]);
            }
        }
        else if (value is Array)
        {
            Array array = value as Array;
            // Sorting happens in place, so the caller's array is reordered; an ArrayList is not a
            // System.Array and falls through to ToString below.
            Array.Sort(array);
            foreach (object value2 in array)
            {
                sig_base += (value2.ToString());
            }
        }
        else if (value is Boolean)
        {
            // Lowercasing gives "true" and "false" instead of "True" and "False".
            sig_base += value.ToString().ToLower();
        }
        else
        {
            sig_base += value.ToString();
        }

        return sig_base;
    }

    public static string Md5Sum(string input)
    {
        MD5 md5 = new MD5CryptoServiceProvider();
        byte[] input_bytes = System.Text.Encoding.UTF8.GetBytes(input);
        byte[] hash = md5.ComputeHash(input_bytes);
        StringBuilder stringBuilder = new StringBuilder();
        for (int i = 0; i < hash.Length; i++)
        {
            // Each of the 16 hash bytes becomes two lowercase hex digits, giving a 32-character
            // signature.
            stringBuilder.Append(hash[i].ToString("x2"));
        }
        return stringBuilder.ToString();
    }
    public static char GetSuffix(int i)
    {
        char[] suffixes = { 'x', 'x', 'x', 'x', 'x', 'x', 'x', 'x', 'x' };
        // Valid only for i from 0 to 8; both callers loop over exactly that range.
        return (char)(suffixes[i] - i);
    }
}
