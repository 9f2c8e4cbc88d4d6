/*
 * Formats an int as text with a comma between groups of three characters counted from the right,
 * so 1234567 becomes 1,234,567.
 */
using UnityEngine;
using System;
using Random = UnityEngine.Random;

public class StringUtils
{
    public static string GetNiceNumber(int number)
    {
        string nice = number.ToString();
        string tmp = string.Empty;
        int i = 0;
        for(int k=nice.Length-1; k>=0; --k)
        {
            if(i++ == 3)
            {
                tmp = "," + tmp;
                i = 1;
            }
            tmp = nice[k] + tmp;
        }
        return tmp;
    }
}
