/*
 * Plays the closing tutorial dialogue when the saved state is End: two chained mechanic pop-ups,
 * each logged to analytics when shown and when dismissed; in any other state the object removes
 * itself.
 */
using System;
using UnityEngine;
using GameAnalyticsSDK;

public class TutorialEnd : MonoBehaviour
{
	void Start()
	{
		if(Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.End)
		{
            GameAnalytics.NewDesignEvent("Tutorial:100:ShowPopUp_14");

			CharacterPopUp.ShowCharacterTutorialPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_END_0", delegate() {
                GameAnalytics.NewDesignEvent("Tutorial:101:PushPopUp_14");
                GameAnalytics.NewDesignEvent("Tutorial:102:ShowPopUp_15");

				CharacterPopUp.ShowCharacterTutorialPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_END_1", delegate() {
                    GameAnalytics.NewDesignEvent("Tutorial:103:PushPopUp_15");
                    SaveGame.TutorialInfo v = Blackboard.Instance.saveGame.tutorialInfo;
					v.mainTutorialState = v.mainTutorialState + 1;
					Blackboard.Instance.Save();
					// Destroy runs inside the second pop-up's callback, so the object lives until
					// both pop-ups are dismissed.
					UnityEngine.Object.Destroy(base.gameObject);
				}, 10);
			}, 10);
		}
		else
		{
			UnityEngine.Object.Destroy(base.gameObject);
		}
	}
}
