/*
 * Serializable settings that map a level to a value. Each curve and linear variant normalises the
 * level to 0..1 between m_minLevel and m_maxLevel, and the curve variants pass that through
 * m_curve. The result then blends between m_minValue and m_maxValue, and the Int variants round
 * it. IntIncrementProgression instead adds a fixed step per level past m_minLevel, capped at
 * m_numLevels steps. Every class except FloatCurveProgression returns 0 below m_minLevel.
 */
using UnityEngine;

[System.Serializable]
public class FloatCurveProgression
{
    public FloatCurveProgression() { }

    public FloatCurveProgression(float minValue, float maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;

        m_minLevel = minLevel;
        m_maxLevel = maxLevel;

        // Add the two minimum keys that are required.
        m_curve.AddKey(0, 0);
        m_curve.AddKey(1, 1);
    }

    /// <summary>
    /// There is no below-minimum check here: InverseLerp clamps low levels to 0, so they give the
    /// value for curve time 0. Lerp also clamps, so curve output outside 0..1 cannot leave the
    /// value range.
    /// </summary>
    public float Evaluate(float level)
    {
        float normalisedTime = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        float normalisedValue = m_curve.Evaluate(normalisedTime);
        return Mathf.Lerp(m_minValue, m_maxValue, normalisedValue);
    }

    public float m_minValue = 0f;
    public float m_maxValue = 0f;
    public float m_minLevel = 0f;
    public float m_maxLevel = 10f;

    /// <summary>
    /// Sampled over times 0 to 1; the parameterless constructor adds no keys.
    /// </summary>
    public AnimationCurve m_curve = new AnimationCurve();
};

[System.Serializable]
public class FloatLinearProgression
{
    public FloatLinearProgression() { }

    public FloatLinearProgression(float minValue, float maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;

        m_minLevel = minLevel;
        m_maxLevel = maxLevel;
    }

    public float Evaluate(float level)
    {
        // Levels below the minimum give 0, not m_minValue.
        if (level < m_minLevel)
        {
            return 0f;
        }

        // Example: values 0..100 over levels 0..10; level 5 gives 50 and level 15 clamps to 100.
        // Equal min and max levels make InverseLerp return 0.
        float normalisedLevel = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        return Mathf.Lerp(m_minValue, m_maxValue, normalisedLevel);
    }

    public float m_minValue = 0f;
    public float m_maxValue = 0f;
    public float m_minLevel = 0f;
    public float m_maxLevel = 10f;
};

[System.Serializable]
public class IntCurveProgression
{
    public IntCurveProgression() { }

    public IntCurveProgression(int minValue, int maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;

        m_minLevel = minLevel;
        m_maxLevel = maxLevel;

        // Add the two minimum keys that are required.
        m_curve.AddKey(0, 0);
        m_curve.AddKey(1, 1);
    }

    public int Evaluate(float level)
    {
        if (level < m_minLevel)
        {
            return 0;
        }

        float normalisedTime = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        float normalisedValue = m_curve.Evaluate(normalisedTime);
        // RoundToInt rounds halves to the even number: values 0..5 with a curve output of 0.5 give
        // 2.5, which is returned as 2.
        return (Mathf.RoundToInt(Mathf.Lerp((float)m_minValue, (float)m_maxValue, normalisedValue)));
    }

    public int m_minValue = 0;
    public int m_maxValue = 0;
    public float m_minLevel = 0f;
    public float m_maxLevel = 10f;

    public AnimationCurve m_curve = new AnimationCurve();
};

[System.Serializable]
public class IntLinearProgression
{
    public IntLinearProgression() { }

    public IntLinearProgression(int minValue, int maxValue, float minLevel, float maxLevel)
    {
        m_minValue = minValue;
        m_maxValue = maxValue;

        m_minLevel = minLevel;
        m_maxLevel = maxLevel;
    }

    public int Evaluate(float level)
    {
        if (level < m_minLevel)
        {
            return 0;
        }

        float normalisedLevel = Mathf.InverseLerp(m_minLevel, m_maxLevel, level);
        return (Mathf.RoundToInt(Mathf.Lerp((float)m_minValue, (float)m_maxValue, normalisedLevel)));
    }

    public int m_minValue = 0;
    public int m_maxValue = 0;
    public float m_minLevel = 0f;
    public float m_maxLevel = 10f;
};

[System.Serializable]
public class IntIncrementProgression
{
    public IntIncrementProgression() { }

    public IntIncrementProgression(int minValue, int valueIncrement, int minLevel, int numLevels)
    {
        m_minValue = minValue;
        m_valueIncrement = valueIncrement;

        m_minLevel = minLevel;
        m_numLevels = numLevels;
    }

    public int Evaluate(int level)
    {
        if (level < m_minLevel)
        {
            return 0;
        }

        // Example: minValue 10, increment 2, minLevel 1, numLevels 3; level 6 gives 10 + 2 *
        // min(5, 3) = 16.
        return m_minValue + (m_valueIncrement * Mathf.Min(level - m_minLevel, m_numLevels));
    }

    public int m_minValue = 0;
    public int m_minLevel = 0;

    public int m_valueIncrement = 1;
    public int m_numLevels = 10;
};
