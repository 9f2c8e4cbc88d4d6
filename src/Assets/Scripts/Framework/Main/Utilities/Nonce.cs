/*
 * Returns 1, 2, 3 and so on, one number per call, across the whole program.
 */
using UnityEngine;

public class Nonce : object
{
    static int g_currentNonce = 1;
    public static int GetNonce()
    {
        return g_currentNonce++;
    }
}
