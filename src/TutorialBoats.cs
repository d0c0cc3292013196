/*
 * Runs the boat-race step of the main tutorial, which leads the player from the bottom bar's
 * career option to the current tier's boat race and then to the go button. Each step is logged as
 * a GameAnalytics design event. Start checks the saved tutorial state and destroys this object
 * unless it is Boats. Otherwise it creates the tutorial overlay and chains the steps through popup
 * callbacks and event subscriptions. tierNode is assigned in a next-frame callback and read by the
 * later steps.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class TutorialBoats : MonoBehaviour {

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
    TierNode tierNode;

    void SetMenuCamera(Transform _parent, string _layer) {
        menuCameraController.transform.parent = _parent;
        menuCameraController.transform.localRotation = Quaternion.identity;
        menuCameraController.transform.localPosition = Vector3.forward * 300;
        menuCameraController.gameObject.layer = LayerMask.NameToLayer(_layer);
    }

    void Start() {
        if (Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Boats) {
            menuState2.stateCareer.careerMap.tierNodes[0].autoSelect = false;
            // Guarantees at least one gas unit when the meter is empty.
            if (Blackboard.Instance.gasMeter.GetNumUnits() == 0)
                Blackboard.Instance.gasMeter.FillOneUnit();
            tutorial = Instantiate(tutorialPrefab).GetComponent<Tutorial>();
            tutorial.transform.parent = transform;
            tutorial.SetMenuCamera(menuCameraController, tutorial.tutorialCamera.transform, "Tutorial");
            
            // Deferred one frame, so tierNode stays null until this callback runs, while Begin
            // below runs at once.
            TRN2Utils.DoOnNextFrame(this, delegate() {
                tierNode = menuState2.stateCareer.careerMap.tierNodes[menuState2.stateCareer.currentTier];

                BoundingBoxButton[] barTopButtons = menuState2.barTop.GetComponentsInChildren<BoundingBoxButton>(true);
                foreach (BoundingBoxButton button in barTopButtons)
                    Tutorial.Disable(button.transform);

                // Only the boat race child of the tier node stays active. The loop variable hides
                // the component's own transform inside the loop.
                foreach (Transform transform in tierNode.transform)
                    transform.gameObject.SetActive(transform == tierNode.BoatRace.transform);
            });

            Begin();
        } else {
            Destroy(gameObject);
        }
    }

    void Begin() {
        GameAnalytics.NewDesignEvent("Tutorial:12:ShowPupUp_3");
        tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_LADDER_REAL_EVENT", delegate() {
            tutorial.SetTarget(camera2D, menuBottomBar, careerButton);
            Tutorial.Disable(menuBottomBar, careerButton);

            GameAnalytics.NewDesignEvent("Tutorial:13:PushPupUp_3");
            // Subscribing only after the popup closes means a career click made earlier does not
            // advance the tutorial.
            menuBottomBar.onOptionClicked += OnCareerButtonClicked;
        });
    }

    void OnCareerButtonClicked(int _idx, Transform _option) {
        // Unsubscribing first makes this fire once. _idx is not checked, so any bottom bar option
        // advances the step.
        menuBottomBar.onOptionClicked -= OnCareerButtonClicked;
        GameAnalytics.NewDesignEvent("Tutorial:14:PushButtonMap_1");

        tutorial.SetTarget(null, null, null);

        GameAnalytics.NewDesignEvent("Tutorial:15:ShowPupUp_4");
        tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_BOAT_READY", delegate() {
            GameAnalytics.NewDesignEvent("Tutorial:16:PushPupUp_4");
            // Deferred again. This reads tierNode, which Start's next-frame callback has set by
            // now.
            TRN2Utils.DoOnNextFrame(this, delegate() {
                tutorial.SetTarget(camera3D, tierNode.BoatRace, tierNode.BoatRace.gameObject);
                // The whole node is disabled before the boat race alone is re-enabled, so this
                // order keeps only the race touchable.
                Tutorial.Disable(tierNode.transform);
                Tutorial.Enable(tierNode.BoatRace.transform);

                GameAnalytics.NewDesignEvent("Tutorial:17:ShowMap_1");
                // This handler is never removed, so each later touch on the boat race runs it
                // again.
                tierNode.BoatRace.onTouch += OnBoatRacesButtonClicked;
            });                                       
        });
    }

    void OnBoatRacesButtonClicked(BoundingBoxButton _button) {
        GameAnalytics.NewDesignEvent("Tutorial:18:PushFirstRace");
        GameAnalytics.NewDesignEvent("Tutorial:19:ShowComeOn_1");
        // Final step: the target moves back to the 2D camera and the go button is enabled.
        tutorial.SetTarget(camera2D, goButton, goButton.gameObject);
        Tutorial.Enable(goButton.transform);
    }
}
