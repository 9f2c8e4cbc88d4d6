// What a mission mode hands to the results screen (ExterminationResults, RepairResults, RescueResults): its medal, the
// share of the mission rewards earned, the result panels to show and what it changes on the globe.
using UnityEngine;
using System.Collections.Generic;

public interface ModeResults
{
	eModeResult GetResult( bool isUnlockMission );
	float GetRewardPercentage();
	void GetPanelsList( ref List<string> panelsOut );
	void ApplyResults( bool teamExtracted );
}
