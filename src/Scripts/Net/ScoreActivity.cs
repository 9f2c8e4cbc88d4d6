/*
 * Accepts activity scores and field-of-view scales without acting on them.
 */
using UnityEngine;

internal class ScoreActivity : MonoBehaviour
{
    void Awake()
    {
    }

    public void Init(LeaderboardData.Score score)
    {

    }

    public void SetFOVScale(float scale)
    {
    }
}
