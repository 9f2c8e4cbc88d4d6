/*
 * Maps a value from a configurable x range to a y range through an AnimationCurve defined on 0..1,
 * and can save, load or dump those settings. Evaluate turns x into a 0..1 fraction, samples the
 * curve, then scales the sample into the y range.
 */
using UnityEngine;

[System.Serializable]
public class NormalisedAnimationCurve
{
	public AnimationCurve m_curve = new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));
	public float m_minX = 0f; 
	public float m_maxX = 1f;
	public float m_minY = 0f;
	public float m_maxY = 1f;

	public void SaveToProfile(string curveName, SaveProfileUtil profile)
	{
		profile.PushPath(curveName);
		// Names and order match LoadFromProfile, which reads back the same paths under curveName.
		profile.SerialiseValue("m_minX", ref m_minX);
		profile.SerialiseValue("m_maxX", ref m_maxX);
		profile.SerialiseValue("m_minY", ref m_minY);
		profile.SerialiseValue("m_maxY", ref m_maxY);
		profile.SerialiseValue("m_curve", ref m_curve);
		profile.PopPath();
	}
	
	public void LoadFromProfile(string curveName, LoadProfileUtil profile)
	{
		profile.PushPath(curveName);
		profile.SerialiseValue("m_minX", ref m_minX);
		profile.SerialiseValue("m_maxX", ref m_maxX);
		profile.SerialiseValue("m_minY", ref m_minY);
		profile.SerialiseValue("m_maxY", ref m_maxY);
		profile.SerialiseValue("m_curve", ref m_curve);
		profile.PopPath();
	}

	public float Evaluate(float x)
	{
		// InverseLerp clamps, so x outside the range reads the curve at 0 or 1; x 15 in 10..20
		// gives 0.5, the default linear curve keeps 0.5, and a y range of 0..100 gives 50.
		float normalisedX = Mathf.InverseLerp(m_minX, m_maxX, x);
		return Mathf.Lerp(m_minY, m_maxY, m_curve.Evaluate(normalisedX));
	}

	public float Evaluate(int x)
	{
		return Evaluate((float)x);
	}

	/// <summary>
	/// Same mapping, but the y range comes from the arguments instead of the stored m_minY and
	/// m_maxY.
	/// </summary>
	public float EvaluateWithYValues(float x, float minY, float maxY)
	{
		float normalisedX = Mathf.InverseLerp(m_minX, m_maxX, x);
		return Mathf.Lerp(minY, maxY, m_curve.Evaluate(normalisedX));
	}

	public void WriteValues(CSVLogger logger, string title, string xColumnName, string yColumnName, float xInterval)
	{
		logger.WriteLine("");
		logger.WriteLine(title);
		
		string xHeaderLine = xColumnName + ", ";
		string yHeaderLine = yColumnName + ", ";
		
		// xInterval must be above zero for this loop to end; each step adds one column to both
		// rows.
		for (float xValue = m_minX; xValue <= m_maxX; xValue += xInterval)
		{
			xHeaderLine += xValue + ", ";
			yHeaderLine += Evaluate(xValue) + ", ";
		}
		
		logger.WriteLine(xHeaderLine);
		logger.WriteLine(yHeaderLine);
	}
}
