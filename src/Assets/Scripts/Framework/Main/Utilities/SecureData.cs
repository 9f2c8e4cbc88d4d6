/*
 * Wraps a float or an int so that every read checks the stored value against a check value made
 * when it was set. Each SetValue draws a new number from Nonce and combines it with the value into
 * m_hash. GetValue combines the current value with the same number again. On a mismatch it logs an
 * analytics event, resets the value to 0, saves the profile and asks the application to quit.
 * Every operator reads through GetValue and returns a new instance with its own number, leaving
 * its operands unchanged.
 */
using UnityEngine;

[System.Serializable]
public class SecureFloat
{
    private float m_value;
    private float m_hash;
    /// <summary>
    /// Per-instance number from Nonce, replaced on every SetValue.
    /// </summary>
    private float m_hashCode;

    public SecureFloat(float i)
    {
        SetValue(i);
    }

    float GetHash(float val)
    {
        // Multiplying by the per-set number ties the check value to the stored value; value 2.5
        // with number 4 gives 10.
        float r = val * m_hashCode;        
        return r;
    }

    //--------- Value Accessor ---------
    public float GetValue()
    {
        float hash = GetHash(m_value);

        if (Mathf.Abs(hash - m_hash) > 3e-45f)
        {
            AnalyticsTracker.Instance().LogEvent("Float Value Hacked");

            // The reset comes before the save and the quit request, and Application.Quit does not
            // end this call, so the method goes on to return 0.
            SetValue(0);
            ProfileManager.Instance().Save(true);

            Application.Quit();
        }

        return m_value;
    }

    public void SetValue(float value)
    {
        m_hashCode = Nonce.GetNonce() ;
        m_hash = GetHash(value);
        m_value = value;
    }
    
    //---------Overrides-------------    
    public override bool Equals(System.Object obj)
    {
        if (obj == null)
            return false;

        // You should really implement this stuff, but it doesn't matter for just serialization
        SecureFloat p = obj as SecureFloat;
        if ((System.Object)p == null)
            return false;
        
        // Both sides are read through GetValue, so an equality test can also set off the tamper
        // response.
        return this.GetValue() == p.GetValue();
    }
    
    public bool Equals(SecureFloat p)
    {
        if ((object)p == null)
            return false;
        
        return this.GetValue() == p.GetValue();
    }

    //----- Setters/Getters ------//
    //set
    public static implicit operator float (SecureFloat secure)
    {
        // A null reference throws NullReferenceException here, because the conversion calls
        // GetValue on it.
        return secure.GetValue();
    }
    
    //get
    public static implicit operator SecureFloat (float i)
    {
        // Each conversion from a plain float creates a new instance, so assigning a number to a
        // SecureFloat variable replaces the object rather than updating it.
        return new SecureFloat(i);
    }

    public static SecureFloat operator -(SecureFloat secure, float i)
    {
		return new SecureFloat(secure.GetValue() - i);
    }

	public static SecureFloat operator -(float i, SecureFloat secure)
	{
		return new SecureFloat(i - secure.GetValue());
	}

    //decrement
    public static SecureFloat operator --(SecureFloat i)
    {
        // ++ and -- return a new instance, so x++ rebinds x to a fresh object; other references to
        // the old object still see the old value.
        return new SecureFloat(i.GetValue() - 1);
    }

    //increment by
    public static SecureFloat operator +(SecureFloat secure, float i)
    {
		return new SecureFloat(secure.GetValue() + i);
    }

	public static SecureFloat operator +(float i, SecureFloat secure)
	{
		return new SecureFloat(i + secure.GetValue());
	}

    //increment
    public static SecureFloat operator ++(SecureFloat i)
    {
        return new SecureFloat(i.GetValue() + 1);
    }

	//comparators
	public static bool operator ==(SecureFloat secure, float i)
	{
		return secure.GetValue() == i;
	}

	public static bool operator !=(SecureFloat secure, float i)
	{
		return !(secure.GetValue() == i);
	}

	public static bool operator ==(float i, SecureFloat secure)
	{
		return i == secure.GetValue();
	}

	public static bool operator !=(float i, SecureFloat secure)
	{
		return !(i == secure.GetValue());
	}
}

[System.Serializable]
public class SecureInt
{
    private int m_value;
    private int m_hash;
    private int m_hashCode;

    public SecureInt(int i)
    {
        SetValue(i);
    }

    int GetHash(int val)
    {
        // XOR with the per-set number: value 5 with number 12 stores 9, while a changed value of 6
        // would give 10 and fail the check.
        int r = val ^ m_hashCode;        
        return r;
    }

    //--------- Value Accessor ---------
    public int GetValue()
    {
        int hash = GetHash(m_value);

        // Integers are compared exactly, unlike the float version's tolerance.
        if( hash != m_hash )
        {
            AnalyticsTracker.Instance().LogEvent("Value Hacked");

            // As in SecureFloat, the reset happens before the save and the quit, so the caller
            // gets 0.
            SetValue(0);
            ProfileManager.Instance().Save(true);

            Application.Quit();
        }
        
        return m_value;
    }

    public void SetValue(int value)
    {
        m_hashCode = Nonce.GetNonce();
        m_hash = GetHash(value);

        m_value = value;
    }    
    
    //---------Overrides-------------    
    public override bool Equals(System.Object obj)
    {
        if (obj == null)
            return false;

        // You should really implement this stuff, but it doesn't matter for just serialization
        SecureInt p = obj as SecureInt;
        if ((System.Object)p == null)
            return false;
        
        return this.GetValue() == p.GetValue();
    }
    
    public bool Equals(SecureInt p)
    {
        if ((object)p == null)
            return false;
        
        return this.GetValue() == p.GetValue();
    }

    //----- Setters/Getters ------//
    //set
    public static implicit operator int (SecureInt secure)
    {
        return secure.GetValue();
    }
    
    //get
    public static implicit operator SecureInt (int i)
    {
        return new SecureInt(i);
    }

    public static SecureInt operator -(SecureInt secure, int i)
    {
		return new SecureInt(secure.GetValue() - i);
    }

	public static SecureInt operator -(int i, SecureInt secure)
	{
		return new SecureInt(i - secure.GetValue());
	}

    //decrement
    public static SecureInt operator --(SecureInt i)
    {
        return new SecureInt(i.GetValue() - 1);
    }

    //increment by
    public static SecureInt operator +(SecureInt secure, int i)
    {
		return new SecureInt(secure.GetValue() + i);
    }

	public static SecureInt operator +(int i, SecureInt secure)
	{
		return new SecureInt(i + secure.GetValue());
	}

    //increment
    public static SecureInt operator ++(SecureInt i)
    {
        return new SecureInt(i.GetValue() + 1);
    }

	//comparators
	public static bool operator ==(SecureInt secure, int i)
	{
		return secure.GetValue() == i;
	}

	public static bool operator !=(SecureInt secure, int i)
	{
		return !(secure.GetValue() == i);
	}

	public static bool operator ==(int i, SecureInt secure)
	{
		return i == secure.GetValue();
	}

	public static bool operator !=(int i, SecureInt secure)
	{
		return !(i == secure.GetValue());
	}
}
