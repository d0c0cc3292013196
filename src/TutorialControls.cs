/*
 * Runs the first-race controls tutorial as a per-frame state machine in Update, driven by the
 * status field. Start decides whether the tutorial runs at all and strips the HUD and pause menu
 * down. Dismissing the welcome popup leads to CheckFinger, which starts the Checks coroutine once;
 * there the player must turn the wheel right and then left before the countdown is forced. Later
 * states poll the race FSM and then hook lap completion, whose handler calls Finish to advance the
 * saved tutorial state and load the main menu. raceStateFSM is assigned only at the end of Checks,
 * so every state that reads it depends on that coroutine having finished.
 */
using UnityEngine;
using System;
using System.Collections;
using GameAnalyticsSDK;

public class TutorialControls : MonoBehaviour
{
    public GameObject tutorialPrefab;
    private Tutorial tutorial;

    public RaceState raceState;
    /// <summary>
    /// Assigned only at the end of Checks; AwaitingCountdown, AwaitingPause and AwaitingResume
    /// dereference it.
    /// </summary>
    private FSM raceStateFSM;

    /// <summary>
    /// Set in CheckFinger so the Checks coroutine is started only once, even though that state is
    /// polled every frame.
    /// </summary>
    public bool bloqueo;

    public bool check1;
    public bool check2;

    float limit1;
    float limit2;

    Animator anim;

    public GameObject tutorialFingerPrefab;

    /// <summary>
    /// Current tutorial step; Update acts only on the members it has a case for, and any other
    /// value does nothing each frame.
    /// </summary>
    enum Status
    {
        None = 0,
        Welcome,
        AwaitingCountdown,
        AwaitingFirstLap,
        AwaitingSecondLap,
        AwaitingPause,
        AwaitingControlChange,
        CheckFinger,
        AwaitingResume,
        AwaitingWheelClick,
        AwaitingWheelPosition,
        AwaitingFourthLap
    }

    Status status = Status.None;

    delegate void OnCheckOK();
    /// <summary>
    /// Has CheckGiro subscribed in Start and removed in OnDestroy; invoked once from the
    /// CheckFinger state.
    /// </summary>
    OnCheckOK onCheckOK;

    Action<TutorialFingerGuide.Direction> onFingerChanged;

    /// <summary>
    /// Makes sure the first-lap branch of OnLapCompleted calls Finish only once.
    /// </summary>
    private bool _controlSelected;

    void Start()
    {
        this.onCheckOK += this.CheckGiro;

        // The tutorial runs only when career settings apply and it has not been started. In any
        // other case this object removes itself, and the player's control type is kept.
        if (!Blackboard.Instance.raceConfig.careerSettings.ignoreCareerSettings && Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.NOT_STARTED)
        {
            // The control type is set to KEYBOARD and then to TOUCH below; TOUCH is the value that
            // holds until the welcome popup's callback sets KEYBOARD again.
            Blackboard.Instance.saveGame.gameConfig.controlType = SaveGame.GameConfig.ControlType.KEYBOARD;
            this.tutorial = Instantiate(this.tutorialPrefab).GetComponent<Tutorial>();
            tutorial.transform.parent = this.transform;

            this.status = Status.Welcome;
            Blackboard.Instance.saveGame.gameConfig.controlType = SaveGame.GameConfig.ControlType.TOUCH;
            // The HUD and menu changes are deferred by one frame; the HUD children are looked up
            // by name, so a renamed anchor makes FindChild return null and this callback throw.
            TRN2Utils.DoOnNextFrame(this, () =>
            {
                //Quitar del hud los textos
                this.raceState.display.hud.transform.FindChild("TimePivot_anchor").gameObject.SetActive(false);
                this.raceState.display.hud.transform.FindChild("positionPivot_anchor").gameObject.SetActive(false);
                this.raceState.display.hud.transform.FindChild("lapsPivot_anchor").gameObject.SetActive(false);
                Destroy(raceState.carUser.GetComponent<VehicleFeedback>());
                this.tutorial.blocker.enabled = false;
                this.tutorial.tutorialUIControl.GetComponent<Collider>().enabled = false;
                Tutorial.Disable(this.raceState.statePause.pauseMenu.exitButton.transform);
                Tutorial.Disable(this.raceState.statePause.pauseMenu.retryButton.transform);
                Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleControlButton.transform);
                Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleWheelPosition.transform);
                Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleWheelSize.transform);
                Tutorial.Disable(this.raceState.display.topBar.moneyButton.transform);
                Tutorial.Disable(this.raceState.display.topBar.money2Button.transform);
                Tutorial.Disable(this.raceState.display.hud.resetButton.transform);
                Tutorial.Disable(this.raceState.display.hud.pauseButton.transform);
            });
        }
        else
        {
            // Removing the object ends all tutorial logic, since nothing else is subscribed or
            // started before this point.
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Turns on the exSprite of every object tagged FingerTuto; the deactivate counterpart below is
    /// called when the turn checks end.
    /// </summary>
    private void activateFingers()
    {
        GameObject[] objetos = GameObject.FindGameObjectsWithTag("FingerTuto");
        foreach (GameObject o in objetos)
        {
            o.GetComponent<exSprite>().enabled = true;
        }
    }

    private void DeactivateFingers()
    {
        GameObject[] objetos = GameObject.FindGameObjectsWithTag("FingerTuto");
        foreach (GameObject o in objetos)
        {
            o.GetComponent<exSprite>().enabled = false;
        }
    }

    private void Update()
    {
        switch (this.status)
        {
            case Status.Welcome:
                // Welcome runs for a single frame: the popup is shown and the status is cleared to
                // None, so only the dismissal callback can move the tutorial on.
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:3:ShowPopUp_1");

                ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_CONTROLS_WELCOME", () =>
                {
                    this.tutorial.SetTarget(null, null, null);
                    this.status = Status.CheckFinger;

                    Blackboard.Instance.saveGame.gameConfig.controlType = SaveGame.GameConfig.ControlType.KEYBOARD;
                    Display display = GameObject.FindObjectOfType<Display>();

                    if (display != null)
                    {

                        display.SetControl(Blackboard.Instance.saveGame.gameConfig.controlType);
                        display.SetWheel(Blackboard.Instance.saveGame.gameConfig.wheelPosition, Blackboard.Instance.saveGame.gameConfig.wheelSize);

                        TurnController tc = display.target.GetComponent<TurnController>();
                        // Blocking the left side means the first turn the Checks coroutine accepts
                        // is to the right.
                        tc.blockWheelLeft = true;
                        AnimPlay("fingerEscale");
                    }

                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:4:PushPopUp_1");



                });

                // Without this reset, the popup would be shown again on every frame until it was
                // dismissed.
                this.status = Status.None;

                break;

            case Status.AwaitingCountdown:
                // Waits for the FSM to leave the countdown state that Checks switched to, then
                // unlocks the wheel that Checks left blocked.
                if (this.raceStateFSM.GetCurrentState() != this.raceState.stateCountdown)
                {
                    Display display = GameObject.FindObjectOfType<Display>();
                    TurnController tc = display.target.GetComponent<TurnController>();
                    tc.blockWheel = false;
                    GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:8:StartRace_1");

                    this.status = Status.AwaitingResume;
                }
                break;

            case Status.AwaitingPause:
                if (this.raceStateFSM.GetCurrentState() == this.raceState.statePause)
                {
                    this.tutorial.SetTarget(this.raceState.statePause.pauseMenu.GetComponent<Camera>(), this.raceState.statePause.pauseMenu.toggleControlButton.GetComponent<BoundingBoxButton>(), this.raceState.statePause.pauseMenu.toggleControlButton.gameObject);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleControlButton.transform);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.fxVolumeSlider.transform.parent.parent);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.musicVolumeSlider.transform.parent.parent);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleWheelSize.transform);
                    Tutorial.Enable(this.raceState.statePause.pauseMenu.toggleWheelPosition.transform);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleLanguageButton.transform);

                    this.status = Status.AwaitingControlChange;
                }
                break;

            // The control toggle is forced to 1 every frame; the step ends only once the saved
            // config shows keyboard controls with the wheel on the right.
            case Status.AwaitingControlChange:
                this.raceState.statePause.pauseMenu.toggleControlButton.Set(1);

                if (Blackboard.Instance.saveGame.gameConfig.controlType == SaveGame.GameConfig.ControlType.KEYBOARD && Blackboard.Instance.saveGame.gameConfig.wheelPosition == SaveGame.GameConfig.WheelPosition.Right)
                {
                    this.tutorial.SetTarget(this.raceState.statePause.pauseMenu.GetComponent<Camera>(), this.raceState.statePause.pauseMenu.resumeButton, this.raceState.statePause.pauseMenu.resumeButton.gameObject);
                    Tutorial.Enable(this.raceState.statePause.pauseMenu.toggleControlButton.transform);
                    Tutorial.Enable(this.raceState.statePause.pauseMenu.resumeButton.transform);
                    this.status = Status.AwaitingResume;
                }
                break;

            // Once the race state is active, the car's physics is released and the HUD wheel is
            // highlighted; the pause menu is re-enabled except for exit, retry and control toggle.
            case Status.AwaitingResume:
                if (this.raceStateFSM.GetCurrentState() == this.raceState.stateRace)
                {
                    this.raceState.display.target.GetComponent<Rigidbody>().isKinematic = false;
                    Display display = this.raceState.display;
                    this.tutorial.SetTarget(display.camera2D, display.hud.wheel, display.hud.wheel.gameObject);
                    this.status = Status.AwaitingWheelClick;

                    Tutorial.Enable(this.raceState.statePause.pauseMenu.transform);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.exitButton.transform);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.retryButton.transform);
                    Tutorial.Disable(this.raceState.statePause.pauseMenu.toggleControlButton.transform);
                    Tutorial.Enable(this.raceState.display.hud.resetButton.transform);
                }
                break;

            case Status.CheckFinger:
                // The car is held kinematic on every frame of this state, so it stays still while
                // the turn checks run.
                Display display1 = GameObject.FindObjectOfType<Display>();
                if (display1 != null)
                {
                    display1.target.GetComponent<Rigidbody>().isKinematic = true;
                }
                if (!this.bloqueo)
                {
                    this.bloqueo = true;
                    this.onCheckOK();
                    if (Input.touchCount > 0)
                    {
                        display1.target.GetComponent<Rigidbody>().isKinematic = true;
                    }

                }
                break;

            // Runs for exactly one frame after AwaitingResume, so the lap handler is subscribed
            // once per pass through this state.
            case Status.AwaitingWheelClick:
                this.tutorial.SetTarget(null, null, null);

                this.raceState.lapCounter.onLapCompleted += this.OnLapCompleted;
                this.status = Status.AwaitingSecondLap;
                break;
        }
    }

    private void CheckGiro()
    {
        StartCoroutine(this.Checks());
    }

    /// <summary>
    /// Finds and caches the Display's Animator the first time it is needed; Rebind resets the
    /// animator before the named state is played, and a missing Animator makes the call do nothing.
    /// </summary>
    private void AnimPlay(string name)
    {
        if (anim == null)
            anim = FindObjectOfType<Display>().GetComponent<Animator>();

        if (anim == null)
            return;

        anim.Rebind();
        anim.Play(name);

    }

    /// <summary>
    /// Checks that the wheel has been turned far enough, first right and then left. Each frame it
    /// adds the absolute angle change of the direction marker since the previous frame, so turning
    /// back and forth also counts. For example, at 5 degrees per frame the total passes 70 after 15
    /// frames (75).
    /// </summary>
    IEnumerator Checks()
    {
        Display display = GameObject.FindObjectOfType<Display>();
        TurnController tc = display.target.GetComponent<TurnController>();
        float yRotation = tc.directionMarkerProp.transform.localEulerAngles.y;
        float ratioCheck = 0f;
        float aux = yRotation;
        tc.blockWheel = false;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:5:PushRight");
        int cont = 1;
        while (true)
        {
            ratioCheck += Mathf.Abs(Mathf.DeltaAngle(aux, tc.directionMarkerProp.transform.localEulerAngles.y));
            if (ratioCheck > 70)
            {

                // The wheel is put back to its starting angle before the direction is switched;
                // the counter is zeroed and aux is re-read below, so the rotation caused by the
                // reset is not counted.
                yield return StartCoroutine(ResetWheel(tc, yRotation));
                tc.blockWheelLeft = false;
                tc.blockWheelRight = true;
                ratioCheck = 0;
                cont++;
                AnimPlay("fingerIzq");
            }


            // cont starts at 1, so it passes 2 after the second turn: the right turn makes it 2
            // and the left turn makes it 3.
            if (cont > 2)
            {
                tc.blockWheelRight = false;
                AnimPlay("none");
                GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:6:PushLeft");
                break;
            }
            aux = tc.directionMarkerProp.transform.localEulerAngles.y;
            yield return null;
        }
        // The wheel is locked while the state machine changes to the countdown, and stays locked
        // until AwaitingCountdown sees the race start.
        tc.blockWheel = true;
        this.DeactivateFingers();
        // The FSM is fetched here rather than in Start, which is why the later states that poll it
        // only work after this coroutine ends.
        raceStateFSM = raceState.GetComponent<FSM>();
        raceStateFSM.ChangeState(raceState.stateCountdown);
        tc.blockWheel = true;
        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:7:CoutDown_Race_1");
        this.status = Status.AwaitingCountdown;
    }

    /// <summary>
    /// Eases the marker back toward yRotation for about one second of game time, lerping from the
    /// current angle each frame with a growing t. It then resets the controller's direction,
    /// applies it to the car, and leaves the wheel unblocked.
    /// </summary>
    IEnumerator ResetWheel(TurnController tc, float yRotation)
    {
        
        tc.blockWheel = true;
        float t = 0;
        while (t < 1)
        {
            tc.directionMarkerProp.transform.localEulerAngles = new Vector3(tc.directionMarkerProp.transform.localEulerAngles.x, Mathf.LerpAngle(tc.directionMarkerProp.transform.localEulerAngles.y, yRotation, t), tc.directionMarkerProp.transform.localEulerAngles.z);
            t += Time.deltaTime;
            yield return null;
        }
        tc.Set(tc.ResetDirection());
        tc.SteerCar();
        tc.blockWheel = false;

    }


    #region Instructions
    public void NextInstruction(int nInstruction)
    {
    }
   
    /// <summary>
    /// Waits until the marker has turned maxRotation degrees from where it started. Instruction 1
    /// blocks right turns and needs 40 degrees; any other number leaves maxRotation at 0, so the
    /// loop exits on its first check. At the end both sides are unblocked and the car is made
    /// kinematic.
    /// </summary>
    IEnumerator CheckNextInstruction(int nInstruction, TurnController tc)
    {
        Vector3 currentRotation = tc.directionMarkerProp.transform.localEulerAngles;
        float yRotation = currentRotation.y;
        float maxRotation = 0;


        switch (nInstruction)
        {
            case 1:
                tc.blockWheelRight = true;
                maxRotation = 40;
                break;

            default:
                break;
        }

        while (true)
        {
            float rotation = tc.directionMarkerProp.transform.localEulerAngles.y - yRotation;

            if (Mathf.Abs(rotation) >= maxRotation)
                break;

            yield return null;
        }

        tc.blockWheelLeft = false;
        tc.blockWheelRight = false;


        tc.GetComponent<Rigidbody>().isKinematic = true;
        

    }

    public void OnFingerChanged(TutorialFingerGuide.Direction _direction)
    {
        // A time scale of 0 stops everything that depends on scaled time, including the
        // deltaTime-driven ResetWheel lerp.
        Time.timeScale = 0;
    }
    #endregion

    #region internals
    /// <summary>
    /// In AwaitingSecondLap, the first completed lap finishes the tutorial once, guarded by
    /// _controlSelected; a count above 1 moves to AwaitingFourthLap, where a count of exactly 2
    /// finishes it.
    /// </summary>
    public void OnLapCompleted(LapCounter.TargetData _targetData, int _nLaps)
    {
        switch (this.status)
        {
            case Status.AwaitingSecondLap:

                if (_nLaps == 1 && !_controlSelected)
                {
                    this.raceState.display.target.GetComponent<Rigidbody>().isKinematic = true;
                    tutorial.SetTarget(null, null, null);
                    this.Finish();
                    _controlSelected = true; //esto hace que sólo se entre una vez
                }
                else if(_nLaps > 1)
                {
                    this.status = Status.AwaitingFourthLap;
                }
                break;

            case Status.AwaitingFourthLap:
                if (_nLaps == 2)
                {
                    this.raceState.display.target.GetComponent<Rigidbody>().isKinematic = true;
                    this.Finish();
                }
                break;
        }
    }

    /// <summary>
    /// Returns a point _disp ahead of the target along the circuit. For example, with segment
    /// lengths 10 and 20, currentIdx 0, percent 0.5 and _disp 8, localDisp is 8 + 5 = 13, which is
    /// more than 10, so it becomes 3 at idx 1, and the result is 15% of the way from point 1 to
    /// point 2. The height is copied from the target.
    /// </summary>
    public static Vector3 SuggestedFingerPos(LapCounter.TargetData _targetData, float _disp, Circuit _circuit)
    {
        int idx = _targetData.currentIdx;
        float localDisp = _disp + _circuit.GetLength(idx) * _targetData.percent;
        while (localDisp > _circuit.GetLength(idx))
        {
            localDisp -= _circuit.GetLength(idx);
            idx++;
        }
        Vector3 intermPos = Vector3.Lerp(_circuit.GetPoint(idx), _circuit.GetPoint(idx + 1), localDisp / _circuit.GetLength(idx));
        intermPos.y = _targetData.target.position.y;
        return intermPos;
    }

    public void Finish()
    {
        SaveGame.TutorialInfo tInfo = Blackboard.Instance.saveGame.tutorialInfo;
        // The saved enum is advanced by 1 plus the build number from BuildManager, and the result
        // is saved right away, so the check in Start skips the tutorial on later races.
        tInfo.mainTutorialState = tInfo.mainTutorialState + (1 + BuildManager.Instance.GetIntBuild());
        Blackboard.Instance.Save();

        GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:9:ShowPupUp_2");

        ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_CONTROLS_END", () =>
        {
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:10:PushPupUp_2");
            GameAnalyticsSDK.GameAnalytics.NewDesignEvent("Tutorial:11:StartLoading_3");
            // The scene is loaded only from the dismissal callback, so the end popup has to be
            // closed before the menu loads.
            SceneLoader.LoadScene("main_menu", false, null);
        });
    }
    #endregion

    #region callbacks
    public void OnApplicationPause(bool _pauseStatus)
    {
        // When the application returns from background, the pause state's resume handler is called
        // on the next frame.
        if (!_pauseStatus)
            TRN2Utils.DoOnNextFrame(this, () => { this.raceState.statePause.OnResumeClicked(null); });
    }
    #endregion

    private void ShowCharacterPopUp(CharacterPopUp.Character _character, string _text, TRN2PopUp.OnPopUpDismissed _onPopUpDismissed)
    {
        // Any highlighted target is cleared before the popup is shown.
        this.tutorial.SetTarget(null, null, null);
        CharacterPopUp.ShowCharacterPopUp(_character, _text, _onPopUpDismissed, 10);
    }


    void OnDestroy()
    {
        this.onCheckOK -= this.CheckGiro;
    }
}
