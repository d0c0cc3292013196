/*
 * Runs the Offroad step of the main tutorial when the saved state is Offroad, and destroys itself
 * otherwise. Start turns off auto-select on the first tier node, gives one gas unit if there are
 * none, spawns the tutorial overlay under this object, then calls Begin. Control then moves
 * through callbacks: a mechanic pop-up, the highlighted career button, a second pop-up, the
 * highlighted offroad race, and finally the go button. Each handler is attached only once the step
 * before it finishes, and analytics events are logged at each step.
 */
using System;

using UnityEngine;
using GameAnalyticsSDK;

public class TutorialOffroad : MonoBehaviour
{
	public GameObject tutorialPrefab;
	private Tutorial tutorial;

	public MenuState2 menuState2;
	private FSM menuState2FSM;
	public Camera camera2D;
	public MenuBottomBar menuBottomBar;
	public Camera camera3D;
	public GameObject careerButton;
	public BoundingBoxButton goButton;
	public MenuCameraController menuCameraController;
	/// <summary>
	/// Set in Start's deferred block from the current tier; read only in later callbacks that are
	/// reached after user clicks.
	/// </summary>
	private TierNode tierNode;

	void SetMenuCamera(Transform _parent, string _layer)
	{
		menuCameraController.transform.parent = _parent;
		menuCameraController.transform.localRotation = Quaternion.identity;
		menuCameraController.transform.localPosition = Vector3.forward * 300f;
		menuCameraController.gameObject.layer = LayerMask.NameToLayer(_layer);
	}

    void Start()
    {
		if(Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Offroad)
		{
			menuState2.stateCareer.careerMap.tierNodes[0].autoSelect = false;
			
			if(Blackboard.Instance.gasMeter.GetNumUnits() == 0)
            {
				Blackboard.Instance.gasMeter.FillOneUnit();
            }
			
			tutorial = UnityEngine.Object.Instantiate(tutorialPrefab).GetComponent<Tutorial>();
			tutorial.transform.parent = this.transform;
			tutorial.SetMenuCamera(menuCameraController, tutorial.tutorialCamera.transform, "Tutorial");
			
			// Runs a frame later, after Begin below has already shown the first pop-up.
			TRN2Utils.DoOnNextFrame(this, delegate() {
				tierNode = menuState2.stateCareer.careerMap.tierNodes[menuState2.stateCareer.currentTier];
				
				foreach(BoundingBoxButton button in menuState2.barTop.GetComponentsInChildren<BoundingBoxButton>(true))
				{
					Tutorial.Disable(button.transform);
				}
				
				foreach(Transform t in tierNode.transform)
				{
					// Deactivates every child except the offroad race, so with children A,
					// OffroadRace and B only OffroadRace remains.
					t.gameObject.SetActive(t == tierNode.OffroadRace.transform);
				}
			});
            
			Begin();
		}
		else
		{
			UnityEngine.Object.Destroy(this.gameObject);
		}
    }
	
	private void Begin()
	{
        GameAnalytics.NewDesignEvent("Tutorial:12:ShowPupUp_3");

		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_LADDER_REAL_EVENT", delegate() {
			tutorial.SetTarget(camera2D, menuBottomBar, careerButton);
			Tutorial.Disable(menuBottomBar, careerButton);

            GameAnalytics.NewDesignEvent("Tutorial:13:PushPupUp_3");

			// The handler removes itself on the first career click.
			menuBottomBar.onOptionClicked += OnCareerButtonClicked;
		});
	}
	
	private void OnCareerButtonClicked(int _idx, Transform _option)
	{
        menuBottomBar.onOptionClicked -= OnCareerButtonClicked;
        GameAnalytics.NewDesignEvent("Tutorial:14:PushButtonMap_1");

		// A null target clears the highlight while the next pop-up is on screen.
		tutorial.SetTarget(null, null, null);

        GameAnalytics.NewDesignEvent("Tutorial:15:ShowPupUp_4");

		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_OFFROAD_READY", delegate() {
            GameAnalytics.NewDesignEvent("Tutorial:16:PushPupUp_4");
			
			TRN2Utils.DoOnNextFrame(this, delegate() {
				tutorial.SetTarget(camera3D, tierNode.OffroadRace, tierNode.OffroadRace.gameObject);
				
				// Disables the whole node first, then re-enables the race, leaving it the only
				// enabled item in the node.
				Tutorial.Disable(tierNode.transform);
				Tutorial.Enable(tierNode.OffroadRace.transform);

                GameAnalytics.NewDesignEvent("Tutorial:17:ShowMap_1");
				
				tierNode.OffroadRace.onTouch += OnOffroadRacesButtonClicked;
			});
		});
	}
	
	private void OnOffroadRacesButtonClicked(BoundingBoxButton _button)
	{
        GameAnalytics.NewDesignEvent("Tutorial:18:PushFirstRace");
        GameAnalytics.NewDesignEvent("Tutorial:19:ShowComeOn_1");

		tutorial.SetTarget(camera2D, goButton, goButton.gameObject);
		Tutorial.Enable(goButton.transform);
	}
}
