/*
 * Keeps 32 on/off flags in one uint, addressed by bit index.
 */
using UnityEngine;

public class BitField32
{
	uint m_fields;

	public BitField32()
	{
		m_fields = 0;
	}

    /// <summary>
    /// C# uses only the low five bits of the shift count, so index 33 addresses bit 1.
    /// </summary>
    public void SetOn(int i)
	{
        uint temp = (uint) 1 << i;

		m_fields |= temp;
    }

	public void SetOff(int i)
	{
        uint temp = ~((uint) 1 << i);

		m_fields &= temp;
    }

	public bool IsSet(int i)
	{
        uint temp = (uint) 1 << i;

		return (m_fields & temp) != 0;
    }
}
