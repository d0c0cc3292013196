/*
 * Runs the RacingSeries step of the main tutorial when the saved state is RacingSeries, and
 * destroys itself otherwise. It follows the same flow as the offroad step: Start prepares the menu
 * and spawns the tutorial overlay. Begin then chains a mechanic pop-up, the highlighted career
 * button, a second pop-up and the F1 races button, and ends by highlighting the go button. Here
 * the tier node and the F1 button are assigned fields rather than looked up at runtime.
 */
using System;

using UnityEngine;
using GameAnalyticsSDK;

public class TutorialRacingSeries : MonoBehaviour
{
	public GameObject tutorialPrefab;
	private Tutorial tutorial;

	public MenuState2 menuState2;
	private FSM menuState2FSM;
	public Camera camera2D;
	public MenuBottomBar menuBottomBar;
	public Camera camera3D;
	public GameObject careerButton;
	/// <summary>
	/// Its direct children are toggled in Start so that only f1RacesButton stays active.
	/// </summary>
	public Transform tierNode;
	public BoundingBoxButton f1RacesButton;
	public BoundingBoxButton goButton;
	public MenuCameraController menuCameraController;

	void SetMenuCamera(Transform _parent, string _layer)
	{
		menuCameraController.transform.parent = _parent;
		menuCameraController.transform.localRotation = Quaternion.identity;
		menuCameraController.transform.localPosition = Vector3.forward * 300f;
		menuCameraController.gameObject.layer = LayerMask.NameToLayer(_layer);
	}

    void Start()
    {
		if(Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.RacingSeries)
		{
			menuState2.stateCareer.careerMap.tierNodes[0].autoSelect = false;
			
			if(Blackboard.Instance.gasMeter.GetNumUnits() == 0)
            {
				Blackboard.Instance.gasMeter.FillOneUnit();
            }
			
			tutorial = UnityEngine.Object.Instantiate(tutorialPrefab).GetComponent<Tutorial>();
			tutorial.transform.parent = this.transform;
			tutorial.SetMenuCamera(menuCameraController, tutorial.tutorialCamera.transform, "Tutorial");
			
			// Deferred one frame, so it runs after Begin has shown the first pop-up.
			TRN2Utils.DoOnNextFrame(this, delegate() {
				foreach(BoundingBoxButton button in menuState2.barTop.GetComponentsInChildren<BoundingBoxButton>(true))
				{
					Tutorial.Disable(button.transform);
				}
				
				foreach(Transform t in tierNode)
				{
					// Only the child equal to f1RacesButton's transform stays active; all its
					// siblings are deactivated.
					t.gameObject.SetActive(t == f1RacesButton.transform);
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
        // Unsubscribing first keeps later bottom-bar clicks from restarting this step.
        menuBottomBar.onOptionClicked -= OnCareerButtonClicked;
        GameAnalytics.NewDesignEvent("Tutorial:14:PushButtonMap_1");

		tutorial.SetTarget(null, null, null);

        GameAnalytics.NewDesignEvent("Tutorial:15:ShowPupUp_4");

		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_LADDER_TRY_F1", delegate() {
            GameAnalytics.NewDesignEvent("Tutorial:16:PushPupUp_4");
			
			TRN2Utils.DoOnNextFrame(this, delegate() {
				tutorial.SetTarget(camera3D, f1RacesButton, f1RacesButton.gameObject);
				// The siblings were already hidden in Start, so enabling this button alone is
				// enough.
				Tutorial.Enable(f1RacesButton.transform);

                GameAnalytics.NewDesignEvent("Tutorial:17:ShowMap_1");
				
				f1RacesButton.onTouch += OnF1RacesButtonClicked;
			});
		});
	}
	
	private void OnF1RacesButtonClicked(BoundingBoxButton _button)
	{
        GameAnalytics.NewDesignEvent("Tutorial:18:PushFirstRace");
        GameAnalytics.NewDesignEvent("Tutorial:19:ShowComeOn_1");

		// The last step moves the highlight to the go button in the 2D camera and enables it.
		tutorial.SetTarget(camera2D, goButton, goButton.gameObject);
		Tutorial.Enable(goButton.transform);
	}
}
