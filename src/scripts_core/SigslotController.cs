/*
 * Provides a name-based signal system in which a static table maps the hash code of a method name
 * to the objects registered for it. A signal must be registered with ResisterSignal before
 * RegisterSlot or SendSignal use it, because both index the table directly and throw
 * KeyNotFoundException otherwise. SendSignal calls the same-named instance method on each listener
 * through reflection and drops destroyed Unity objects as it goes.
 */
using UnityEngine;

public class SigslotController : MonoBehaviour
{
    private const int MAX_NUM_SIGNALS = 64; //2^6
    
    /// <summary>
    /// This table is shared by all callers, and its capacity is only a starting size.
    /// </summary>
    private static System.Collections.Generic.Dictionary<int,System.Collections.Generic.List<object>> m_signalsToSlots = new System.Collections.Generic.Dictionary<int, System.Collections.Generic.List<object>>(MAX_NUM_SIGNALS);

    public enum SignatureType { SIGNATURE_NONE, SIGNATURE_INT, SIGNATURE_GLOBELOCATIONDATA, SIGNATURE_GLOBELINKDATA, SIGNATURE_INFECTIONNODE, SIGNATURE_POPULATIONNODE, SIGNATURE_POINTSDATA, SIGNATURE_EQUIPMENT, SIGNATURE_SOLDIERDATA }

    public static void ResisterSignal( string functionName, SignatureType signature = SignatureType.SIGNATURE_NONE )
    {
        // The signature argument is ignored, and every signal registered this way gets a list
        // sized for 64 slots.
        ResisterSignal( functionName, MAX_NUM_SIGNALS );
    }

    public static void ResisterSignal( string functionName, int maxSlots )
    {
        int hash = functionName.GetHashCode();

        System.Collections.Generic.List<object> slotsList = new System.Collections.Generic.List< object >( maxSlots );

        // A second registration under the same name keeps the existing list and its slots.
        if ( m_signalsToSlots.ContainsKey( hash ) )
        {
            Debug.LogWarning( "Signal already exits " + hash );
            return;
        }

        m_signalsToSlots.Add( hash, slotsList );
    }

    public static void RegisterSlot( UnityEngine.Object toObject, string functionName )
    {
        int hash = functionName.GetHashCode();
        System.Collections.Generic.List<object> slotsList =  m_signalsToSlots[ hash ];
        // Duplicates are not checked, so an object added twice is called twice per signal.
        slotsList.Add( toObject );
    }

    public static void UnRegisterSlot( object toObject, string functionName )
    {
        int hash = functionName.GetHashCode();
        System.Collections.Generic.List<object> slotsList = null;
        
        if ( m_signalsToSlots.TryGetValue( hash, out slotsList ) )
        {
            // Removes one occurrence of the object; signal names that were never registered are
            // ignored.
            slotsList.Remove( toObject );
        }

    }

    public static void SendSignal( string functionName, params object[] objects  )
    {
        int hash = functionName.GetHashCode();
        System.Collections.Generic.List<object> slotsList = m_signalsToSlots[ hash ];
                   
        // Walking backwards keeps RemoveAt from skipping entries, and it means listeners are
        // called newest first.
        for( int index = slotsList.Count - 1; index >= 0; index-- )
        {
            object obj = slotsList[ index ];
            
            //null if object slot has been destroyed
            if ( obj == null || ( obj is UnityEngine.Object && (UnityEngine.Object)obj == null ) )
            {
                // Unity's overloaded == makes a destroyed object equal null, and the cast to
                // UnityEngine.Object is what brings that comparison into effect.
                slotsList.RemoveAt( index );
                continue;
            }
            
            System.Type type =  obj.GetType();
            System.Reflection.MethodInfo methodInfo = type.GetMethod( functionName, System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance );
            // The objects array becomes the method's parameters, so its count and types must match
            // the slot method.
            methodInfo.Invoke( obj, objects );
        }
    }
}
