/*
 * Narrows a list of candidate globe locations to the best-scoring ones. Each LocationScorer
 * subclass supplies its setup in Initialise and a per-location score. The shared
 * ReduceToBestLocations stores each score on the location, sorts the caller's list in place, and
 * trims it after the leading run of high scores. Callers chain scorers, and every pass overwrites
 * each location's sort score, so only the last pass's score can be read afterwards.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

public class LocationScoreTools
{
    [Serializable]
    public abstract class LocationScorer
    {
        /// <summary>
        /// Works on the caller's list object itself, so the caller sees the scoring, sorting and
        /// trimming. An empty list returns untouched; otherwise at least one location always
        /// remains.
        /// </summary>
        public void ReduceToBestLocations(ref List<GlobeLocationData> availableLocations)
        {
            if (availableLocations.Count == 0)
            {
                return;
            }

            m_availableLocations = availableLocations;
            Initialise();

            foreach (GlobeLocationData location in m_availableLocations)
            {
                location.SetSortScore(ScoreLocation(location));
            }

            m_availableLocations.Sort(GlobeLocationData.SortByScore);

            // The cut-off comes from the first location after sorting, which is treated as the
            // best.
            float minimumAllowedScore = m_availableLocations[0].GetSortScore();
            // The threshold is the smaller of a percentage of the top score and 0.1 below it, so
            // it always lies under the top score, even when that score is zero or negative. With
            // the default 0.8: top 1.0 gives min(0.8, 0.9) = 0.8, top 0.2 gives min(0.16, 0.1) =
            // 0.1, and top -1 gives min(-0.8, -1.1) = -1.1.
            minimumAllowedScore = Mathf.Min(minimumAllowedScore * m_goodScorePercentage, minimumAllowedScore - 0.1f);

            int numAvailableLocations = 1;
            // Counting starts at 1, so the first location is kept unconditionally. The scan stops
            // at the first score at or below the threshold, and everything from there on is
            // removed.
            for (; numAvailableLocations < m_availableLocations.Count; ++numAvailableLocations)
            {
                if (m_availableLocations[numAvailableLocations].GetSortScore() <= minimumAllowedScore)
                {
                    break;
                }
            }

            availableLocations.RemoveRange(numAvailableLocations, m_availableLocations.Count - numAvailableLocations);
        }

        protected abstract void Initialise();
        protected abstract float ScoreLocation(GlobeLocationData location);

        public float m_goodScorePercentage = 0.8f;

        private List<GlobeLocationData> m_availableLocations;
    }

    [Serializable]
    public class ScoreLocationsByEpicentreDistance : LocationScorer
    {
        public NormalisedAnimationCurve m_scoreForAngle = new NormalisedAnimationCurve();

        /// <summary>
        /// Collects the reference points afresh on each pass: the base position first, then every
        /// epicentre location. There is therefore always at least one point to measure from.
        /// </summary>
        protected override void Initialise()
        {
            m_epicentrePositions.Clear();
            m_epicentrePositions.Add(GlobeDataController.Instance().GetBasePosition());
            for (int index = 0; index < OutbreakDataController.Instance().GetNumEpicentreLocations(); ++index)
            {
                GlobeLocationData epicentre = OutbreakDataController.Instance().GetEpicentreLocation(index);
                m_epicentrePositions.Add(epicentre.transform.position);
            }
        }

        /// <summary>
        /// The score is the angle in degrees between the location's position vector and the nearest
        /// reference position vector, mapped through m_scoreForAngle.
        /// </summary>
        protected override float ScoreLocation(GlobeLocationData location)
        {
            float minDistance = float.MaxValue;
            foreach (Vector3 coord in m_epicentrePositions)
            {
                float distance = Vector3.Angle(coord, location.transform.position);
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }

            return m_scoreForAngle.Evaluate(minDistance);
        }

        public void SaveToProfile(string curveName, SaveProfileUtil profile)
        {
            profile.PushPath(curveName);
            m_scoreForAngle.SaveToProfile("m_scoreForAngle", profile);
            profile.SerialiseValue("m_goodScorePercentage", ref m_goodScorePercentage);
            profile.PopPath();
        }

        public void LoadFromProfile(string curveName, LoadProfileUtil profile)
        {
            profile.PushPath(curveName);
            m_scoreForAngle.LoadFromProfile("m_scoreForAngle", profile);
            profile.SerialiseValue("m_goodScorePercentage", ref m_goodScorePercentage);
            profile.PopPath();
        }

        private List<Vector3> m_epicentrePositions = new List<Vector3>(16);
    }

    [Serializable]
    public class ScoreLocationsByInfectionDistance : LocationScorer
    {
        public NormalisedAnimationCurve m_scoreForNearestInfectionAngle = new NormalisedAnimationCurve();

        /// <summary>
        /// A location counts as infected if it is infected or has an outbreak waiting or in
        /// progress; the list is rebuilt on every pass.
        /// </summary>
        protected override void Initialise()
        {
            m_infectedLocations.Clear();
            GlobeDataController globeData = GlobeDataController.Instance();
            foreach (GlobeLocationData loc in globeData.GetLocations())
            {
                if (loc.IsInfected() || loc.IsOutbreakWaitingOrInProgress())
                {
                    m_infectedLocations.Add(loc);
                }
            }
        }

        protected override float ScoreLocation(GlobeLocationData location)
        {
            // Starts at 180, the largest angle Vector3.Angle returns, so with no infected
            // locations every candidate is scored at 180 degrees.
            float infectionDistance = 180;
            foreach (GlobeLocationData infectedLocation in m_infectedLocations)
            {
                infectionDistance = Mathf.Min(infectionDistance, Vector3.Angle(location.transform.position, infectedLocation.transform.position));
            }

            return m_scoreForNearestInfectionAngle.Evaluate(infectionDistance);
        }

        public void SaveToProfile(string curveName, SaveProfileUtil profile)
        {
            profile.PushPath(curveName);
            m_scoreForNearestInfectionAngle.SaveToProfile("m_scoreForNearestInfectionAngle", profile);
            profile.SerialiseValue("m_goodScorePercentage", ref m_goodScorePercentage);
            profile.PopPath();
        }

        public void LoadFromProfile(string curveName, LoadProfileUtil profile)
        {
            profile.PushPath(curveName);
            m_scoreForNearestInfectionAngle.LoadFromProfile("m_scoreForNearestInfectionAngle", profile);
            profile.SerialiseValue("m_goodScorePercentage", ref m_goodScorePercentage);
            profile.PopPath();
        }

        private List<GlobeLocationData> m_infectedLocations = new List<GlobeLocationData>(64);
    }

    [Serializable]
    public class ScoreLocationsByNumLinks : LocationScorer
    {
        public NormalisedAnimationCurve m_scoreForNumLinks = new NormalisedAnimationCurve();

        protected override void Initialise()
        {
        }

        protected override float ScoreLocation(GlobeLocationData location)
        {
            // Scores purely by the location's link count; no setup is needed, so Initialise is
            // empty.
            return m_scoreForNumLinks.Evaluate(location.GetNumLinks());
        }

        public void SaveToProfile(string curveName, SaveProfileUtil profile)
        {
            profile.PushPath(curveName);
            m_scoreForNumLinks.SaveToProfile("m_scoreForNumLinks", profile);
            profile.SerialiseValue("m_goodScorePercentage", ref m_goodScorePercentage);
            profile.PopPath();
        }

        public void LoadFromProfile(string curveName, LoadProfileUtil profile)
        {
            profile.PushPath(curveName);
            m_scoreForNumLinks.LoadFromProfile("m_scoreForNumLinks", profile);
            profile.SerialiseValue("m_goodScorePercentage", ref m_goodScorePercentage);
            profile.PopPath();
        }
    }
}
