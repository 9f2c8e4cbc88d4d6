/*
 * Periodically adds potential outbreaks to the globe during time lapse. A countdown in
 * OnApplyTimeLapse triggers UpdatePotentialOutbreaks. That method creates at most one outbreak,
 * and only when the current count is below two caps: one read from stage progress and one from the
 * number of attached infections. It then sets the next countdown from how full those caps are. The
 * tuning curves and params go through the tweak save and load handlers, while the countdown
 * belongs to the saved game state.
 */
using UnityEngine;

public class PotentialOutbreakControl : MonoBehaviour
{
    private void OnSaveTweaks(SaveProfileUtil profile)
    {
        profile.PushPath("PotentialOutbreakControl");

        m_maxNumOverStage.SaveToProfile("m_maxNumOverStage", profile);
        m_maxNumForInfection.SaveToProfile("m_maxNumForInfection", profile);
        m_angleFromEpicentreOverStage.SaveToProfile("m_angleFromEpicentreOverStage", profile);
        m_params.SaveToProfile("m_params", profile);

        profile.SerialiseValue("m_minMinutesBetween", ref m_minMinutesBetween);
        profile.SerialiseValue("m_maxMinutesBetween", ref m_maxMinutesBetween);

        profile.PopPath();
    }

    private void OnLoadTweaks(LoadProfileUtil profile)
    {
        profile.PushPath("PotentialOutbreakControl");

        m_maxNumOverStage.LoadFromProfile("m_maxNumOverStage", profile);
        m_maxNumForInfection.LoadFromProfile("m_maxNumForInfection", profile);
        m_angleFromEpicentreOverStage.LoadFromProfile("m_angleFromEpicentreOverStage", profile);
        m_params.LoadFromProfile("m_params", profile);

        profile.SerialiseValue("m_minMinutesBetween", ref m_minMinutesBetween);
        profile.SerialiseValue("m_maxMinutesBetween", ref m_maxMinutesBetween);

        profile.PopPath();
    }

    private void SaveToProfile(SaveProfileUtil profile)
    {
        profile.SerialiseValue("m_nextParams", ref m_nextParams);
        profile.SerialiseValue("m_timeToNext", ref m_timeToNext);
    }

    private void LoadFromProfile(LoadProfileUtil profile)
    {
        profile.SerialiseValue("m_nextParams", ref m_nextParams);
        profile.SerialiseValue("m_timeToNext", ref m_timeToNext);
    }

    private void OnStartScenario()
    {
    }

    private void OnApplyTimeLapse(float dt)
    {
        // Each call either counts down or runs one update. The update overwrites the countdown, so
        // any time left over past zero is discarded.
        if (m_timeToNext > 0)
        {
            m_timeToNext -= dt;
        }
        else
        {
            UpdatePotentialOutbreaks();
        }
    }

    private void UpdatePotentialOutbreaks()
    {
        float overallProportion = TimeData.Instance().GetTimeProportion();
        int numPotentialOutbreaks = OutbreakDataController.Instance().GetNumPotentialOutbreakLocations();
        int numInfectionsForMap = GlobeDataController.Instance().GetNumAttachedInfections();

        int maxNum = (int)m_maxNumOverStage.Evaluate(overallProportion);
        int maxNumForInfection = (int)m_maxNumForInfection.Evaluate(numInfectionsForMap);
        if (numPotentialOutbreaks < maxNum && numPotentialOutbreaks < maxNumForInfection)
        {
            float angleFromEpicentre = m_angleFromEpicentreOverStage.Evaluate(overallProportion);
            // The epicentre scorer's curve range is narrowed to a 30-degree window centred on the
            // stage's target angle before the outbreak is placed. The change stays on the shared
            // params afterwards.
            m_params.m_epicentreDistanceScore.m_scoreForAngle.m_minX = angleFromEpicentre - 15;
            m_params.m_epicentreDistanceScore.m_scoreForAngle.m_maxX = angleFromEpicentre + 15;
            m_params.CreatePotentialOutbreak();
        }

        // Uses the count from before any creation, and Mathf.Lerp clamps pc to 0..1. With the
        // default 20 and 40 minutes, 1 outbreak against a cap of 4 gives pc 0.25 and a 25-minute
        // wait; at or above the cap the wait is the full 40 minutes.
        float pc = (float)numPotentialOutbreaks / (float)Mathf.Min(maxNum, maxNumForInfection);
        m_timeToNext = MathUtils.MinutesToSeconds(Mathf.Lerp(m_minMinutesBetween, m_maxMinutesBetween, pc));
    }

    public NormalisedAnimationCurve m_maxNumOverStage = new NormalisedAnimationCurve();
    public NormalisedAnimationCurve m_maxNumForInfection = new NormalisedAnimationCurve();

    public float m_minMinutesBetween = 20;
    public float m_maxMinutesBetween = 40;
    public NormalisedAnimationCurve m_angleFromEpicentreOverStage = new NormalisedAnimationCurve();
    public StartPotentialOutbreakParams m_params = new StartPotentialOutbreakParams();

    private float m_timeToNext;
    private int m_nextParams;
}
