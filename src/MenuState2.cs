using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The main menu: its screens are states of one FSM. The bottom bar's options and the back button
/// go to the current screen.
/// </summary>
public class MenuState2 : MonoBehaviour
{
    public static bool jumpToMap;

    public FSM fsm;
    public StateMainMenu stateMainMenu;
    public StateCareer stateCareer;
    public StateWorkshop stateWorkshop;
    public StateWorkshopParts stateWorkshopParts;
    public StateAssynchMultiplayer stateAssynchMultiplayer;
    public MenuBottomBar bottomBar;
    public BarBottom barBottom;
    public GameObject barTop;
    public BoundingBoxButton backButton;
    public CameraManager cameraManager;
    public GameObject menuCamera;
    public AudioClip changeTierSound;

    void Start()
    {
        fsm = gameObject.AddComponent<FSM>();
        stateMainMenu.Init(this);
        stateCareer.Init(this);
        stateWorkshop.Init(this);
        stateWorkshopParts.Init(this);
        stateAssynchMultiplayer.Init(this);
        bottomBar.onOptionClicked += (int _idx, Transform _option) => { Current().OnOptionClicked(_idx, _option); };
        backButton.onTouch += (BoundingBoxButton _button) => { Current().OnBackClicked(_button); };
        fsm.ChangeState(jumpToMap ? (MainMenuState)stateCareer : stateMainMenu);
        jumpToMap = false;
    }

    private MainMenuState Current()
    {
        return (MainMenuState)fsm.GetCurrentState();
    }

    /// <summary>
    /// Opens the workshop parts of that area with that part selected.
    /// </summary>
    public void GoToShop(Blackboard.ScenarioType _category, string _area, int _partIdx)
    {
        List<StateWorkshopParts.Item> _items = new List<StateWorkshopParts.Item>();
        for (int i = 0; i < Blackboard.Instance.vehicleSpecs.GetSize(_category, _area); i++)
        {
            _items.Add(new StateWorkshopParts.Item(_category, _area, i));
        }
        stateWorkshopParts.Set(_items);
        stateWorkshopParts.selected = _partIdx;
        fsm.ChangeState(stateWorkshopParts);
    }
}
