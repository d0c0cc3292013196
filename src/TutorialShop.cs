/*
 * Runs the shop tutorial as a chain of steps, and only when the saved main tutorial state is Shop.
 * Start creates a Tutorial instance, resets some save data and subscribes once to the bottom bar
 * and to the buy, second buy and back buttons. Each of those subscriptions forwards to a swappable
 * Action field. Each step shows a mechanic pop-up or highlights one control with SetTarget, then
 * points the matching Action at the next step, so the next click moves the flow on. The path goes
 * from workshop to chassis, buying it, back, customize, decal, buying the decal, back, the career
 * map, a boss button and finally go, sending GameAnalytics design events along the way.
 */
using UnityEngine;
using GameAnalyticsSDK;

public class TutorialShop : MonoBehaviour
{

	public GameObject tutorialPrefab;
	/// <summary>
	/// Only created on the Shop path in Start; every step method dereferences it.
	/// </summary>
	private Tutorial tutorial;
	public MenuState2 menuState2;
	private FSM menuState2FSM;
	public Camera camera2D;
	public MenuBottomBar menuBottomBar;
	public GameObject workshopButton;
	public GameObject carSelectOk;
	public GameObject chassisButton;
	public GameObject chassisButtonBoat;
	public GameObject customizeButton;
	public GameObject decalButton;
	public BoundingBoxButton buyButton;
	public BoundingBoxButton buyButton2;
	public BoundingBoxButton equipButton;
	public BoundingBoxButton backButon;
	public GameObject careerButton;
	public BoundingBoxButton f1BossButton;
	public BoundingBoxButton dirtBossButton;
	public BoundingBoxButton boatBossButton;
	public BoundingBoxButton goButton;
	public Camera camera3D;
	public Transform tierNode;
	public BoundingBoxButton f1RacesButton;
	public MenuCameraController menuCameraController;
	private GameObject chassis1Button;

	/// <summary>
	/// The forwarding delegates in Start call these without a null check, so each one must be
	/// assigned before its control can be clicked.
	/// </summary>
	private System.Action onBottomBarClicked;
	private System.Action onBuyButtonClicked;
	private System.Action onBuyButton2Clicked;
	private System.Action onBackButtonClicked;
	/// <summary>
	/// Counts back presses after the decal purchase; values 0, 1 and 2 choose an analytics event,
	/// and higher values send none.
	/// </summary>
	private int cont = 0;

	void Start()
	{
		// In any other tutorial state the whole GameObject is destroyed, so no subscriptions are
		// made.
		if(Blackboard.Instance.saveGame.tutorialInfo.mainTutorialState == SaveGame.TutorialInfo.MaintutorialState.Shop)
		{
			menuState2.stateCareer.careerMap.tierNodes[0].autoSelect = false;

			// Guarantees the gas meter holds at least one unit before the flow starts.
			if(Blackboard.Instance.gasMeter.GetNumUnits() == 0)
				Blackboard.Instance.gasMeter.FillOneUnit();

			tutorial = Instantiate(tutorialPrefab).GetComponent<Tutorial>();
			// As a child of this object, the tutorial is destroyed together with it.
			tutorial.transform.parent = this.transform;
			tutorial.SetMenuCamera(menuCameraController, tutorial.tutorialCamera.transform, "Tutorial");

			// Deferred by one frame, so Begin below runs first and its pop-up is shown before
			// these disables, resets and subscriptions take effect.
			TRN2Utils.DoOnNextFrame(this, delegate
			{
				Tutorial.Disable(menuState2.barTop.transform);
				Tutorial.Disable(menuState2.stateWorkshop.nextCar.transform);
				Tutorial.Disable(menuState2.stateWorkshop.previousCar.transform);
				Tutorial.Disable(menuState2.stateWorkshop.screenshotButton.transform);
				// Resets F1 save data: boss stage 0, chassis 0 and decal 0 selected, and chassis 1
				// and decals 1, 2 and 27 back to level 0.
				Blackboard.Instance.saveGame.careerProgression.GetTierProgression(0).f1BossStage.bossStage = 0;
				Blackboard.Instance.saveGame.selectedPart.Set(Blackboard.ScenarioType.F1, "chassis", 0);
				Blackboard.Instance.saveGame.vehiclePartsStatus.Get(Blackboard.ScenarioType.F1, "chassis", 1).level = 0;
				Blackboard.Instance.saveGame.selectedPart.Set(Blackboard.ScenarioType.F1, "decal", 0);
				Blackboard.Instance.saveGame.vehiclePartsStatus.Get(Blackboard.ScenarioType.F1, "decal", 1).level = 0;
				Blackboard.Instance.saveGame.vehiclePartsStatus.Get(Blackboard.ScenarioType.F1, "decal", 2).level = 0;
				Blackboard.Instance.saveGame.vehiclePartsStatus.Get(Blackboard.ScenarioType.F1, "decal", 27).level = 0;

				// Each event is subscribed once, and later steps only swap the Action the lambda
				// calls.
				menuBottomBar.onOptionClicked += delegate (int _idx, Transform option)
				{
					onBottomBarClicked();
				};
				buyButton.onTouch += delegate (BoundingBoxButton _button)
				{
					onBuyButtonClicked();
				};
				buyButton2.onTouch += delegate (BoundingBoxButton _button)
				{
					onBuyButton2Clicked();
				};
				backButon.onTouch += delegate (BoundingBoxButton _button)
				{
					onBackButtonClicked();
				};
			}
			);

			Begin();
		}
		else
		{
			Destroy(this.gameObject);
		}
	}

	public void Begin()
	{
		GameAnalytics.NewDesignEvent("Tutorial:56:ShowPopUp_8");
		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_SHOP_BUY_CHASIS", delegate
		{
			GameAnalytics.NewDesignEvent("Tutorial:57:PushPopUp_8");
			// Runs only after the pop-up is dismissed, so bar clicks before that would find
			// onBottomBarClicked unset.
			tutorial.SetTarget(camera2D, menuBottomBar, workshopButton);
			Tutorial.Disable(menuBottomBar, workshopButton);
			onBottomBarClicked = OnWorkshopClicked;
		}
		);
	}

	public void OnWorkshopClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:58:PushButtonWorkShop");
		// Boat builds highlight chassisButtonBoat and all other builds highlight chassisButton;
		// only the Disable call waits a frame.
		if(BuildManager.Instance.GetTypeBuild() == TypeBuild.Boat)
		{
			tutorial.SetTarget(camera2D, menuBottomBar, chassisButtonBoat);
			TRN2Utils.DoOnNextFrame(this,delegate
			{
				Tutorial.Disable(menuBottomBar,chassisButtonBoat);
			});
		}
		else
		{
			tutorial.SetTarget(camera2D, menuBottomBar, chassisButton);
			TRN2Utils.DoOnNextFrame(this,delegate
			{
				Tutorial.Disable(menuBottomBar,chassisButton);
			});
		}

		onBottomBarClicked = OnChassisOptionClicked;
	}

	public void OnChassisOptionClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:59:PushButtonChassis");
		GameAnalytics.NewDesignEvent("Tutorial:60:ShowSelectChassis");
		TRN2Utils.DoOnNextFrame(this, delegate
		{
			// Waits a frame before targeting the bar item at index 1, presumably until the chassis
			// list is showing.
			tutorial.SetTarget(camera2D, menuBottomBar, menuBottomBar.GetItem(1).gameObject);
			Tutorial.Disable(menuBottomBar, menuBottomBar.GetItem(1).gameObject);
			onBottomBarClicked = OnChassisClicked;
		}
		);
	}

	public void OnChassisClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:61:SelectChassis");
		GameAnalytics.NewDesignEvent("Tutorial:62:ShowPopUp_9");
		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_SHOP_GIVE_MONEY", delegate
		{
			GameAnalytics.NewDesignEvent("Tutorial:63:PushPopUp_9");
			GameAnalytics.NewDesignEvent("Tutorial:64:ShowBuyChassis");
			// Assigns rather than adds, so the balance becomes exactly prize1 of level 0 of F1
			// chassis 1, whatever the build type.
			Blackboard.Instance.saveGame.money = Blackboard.Instance.vehicleSpecs.GetPartSpec(Blackboard.ScenarioType.F1, "chassis", 1).levels[0].cost.prize1;
			tutorial.SetTarget(camera2D, buyButton, buyButton.gameObject);
			Tutorial.Enable(buyButton.transform);
			onBuyButtonClicked = OnBuyChassisClicked;
		}
		);
	}

	public void OnBuyChassisClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:65:BuyChassis");
		GameAnalytics.NewDesignEvent("Tutorial:66:ShowPopUp_10");
		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_SHOP_TRY_AGAIN", delegate
		{
			GameAnalytics.NewDesignEvent("Tutorial:67:PushPopUp_10");
			tutorial.SetTarget(camera2D, backButon, backButon.gameObject);
			// The equip button is turned off, so after buying the only way on is the back button.
			Tutorial.Disable(equipButton.transform);
			Tutorial.Enable(backButon.transform);
			onBackButtonClicked = OnBackFromChassisClicked;
		}
		);
	}

	public void OnBackFromChassisClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:68:PushGoBack_1");
		GameAnalytics.NewDesignEvent("Tutorial:69:ShowPopUp_11");
		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_SHOP_GIVE_DECAL", delegate
		{
			GameAnalytics.NewDesignEvent("Tutorial:70:PushPopUp_11");
			GameAnalytics.NewDesignEvent("Tutorial:71:ShowSelectTunning");
			// Translate uses local space by default, so the pivot moves 600 units along its own
			// negative x axis.
			menuBottomBar.pivot.Translate(Vector3.left * 600f);
			tutorial.SetTarget(camera2D, menuBottomBar, customizeButton);
			Tutorial.Disable(backButon.transform);
			Tutorial.Disable(menuBottomBar, customizeButton);
			onBottomBarClicked = OnCustomizeButtonClicked;
		}
		);
	}

	public void OnCustomizeButtonClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:72:PushButtonTunning");
		// The highlight moves right away, while the Disable call waits a frame like the other bar
		// steps.
		tutorial.SetTarget(camera2D, menuBottomBar, decalButton);
		TRN2Utils.DoOnNextFrame(this,delegate
			{
				Tutorial.Disable(menuBottomBar,decalButton);
			});
		onBottomBarClicked = OnDecalOptionClicked;
	}

	public void OnDecalOptionClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:73:PushButtonSticker");
		// The parts list is built next frame for the build's scenario: Dirt uses DIRT, Boat uses
		// WATER and any other build uses F1, each with decals 1, 2 and 27. The FSM then switches
		// to the parts state while the pop-up below is shown this frame.
		TRN2Utils.DoOnNextFrame(this, delegate ()
		{
			System.Collections.Generic.List<StateWorkshopParts.Item> _list = new System.Collections.Generic.List<StateWorkshopParts.Item>();
			switch(BuildManager.Instance.GetTypeBuild())
			{
				case TypeBuild.Dirt:
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.DIRT, "decal", 1));
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.DIRT, "decal", 2));
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.DIRT, "decal", 27));
					break;
				case TypeBuild.Boat:
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.WATER, "decal", 1));
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.WATER, "decal", 2));
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.WATER, "decal", 27));
					break;
				default:
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.F1, "decal", 1));
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.F1, "decal", 2));
					_list.Add(new StateWorkshopParts.Item(Blackboard.ScenarioType.F1, "decal", 27));
					break;
			}
			menuState2.stateWorkshopParts.Set(_list);
			menuState2.fsm.ChangeState(menuState2.stateWorkshopParts);
		});
		GameAnalytics.NewDesignEvent("Tutorial:74:ShowPopUp_12");
		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_SHOP_GIVE_DECAL_REWARD", delegate
		{
			// money2 is set to prize2 of level 0 of F1 decal 1, whatever the build type.
			Blackboard.Instance.saveGame.money2 = Blackboard.Instance.vehicleSpecs.GetPartSpec(Blackboard.ScenarioType.F1, "decal", 1).GetLevel(0).cost.prize2;
			// The tutorial hands control back here: it restores the default menu camera, clears
			// the highlight and turns off the blocker so the player can browse freely.
			tutorial.SetMenuCamera(menuCameraController, menuState2.menuCamera.transform, "Default");
			tutorial.SetTarget(null, null, null);
			tutorial.blocker.enabled = false;

			Tutorial.Enable(menuBottomBar.transform);
			Tutorial.Enable(buyButton2.transform);
			// Bar clicks no longer move the flow on; each one only points the highlight back at
			// the second buy button.
			onBottomBarClicked = delegate ()
			{
				tutorial.SetTarget(camera2D, buyButton2, buyButton2.gameObject);
			};
			GameAnalytics.NewDesignEvent("Tutorial:75:PushPopUp_12");
			onBuyButton2Clicked = OnDecalPurchased;
		}
		);
	}

	public void OnDecalPurchased()
	{
		// Undoes the free-browse setup from the decal reward step before the next pop-up.
		tutorial.blocker.enabled = true;
		tutorial.SetMenuCamera(menuCameraController, tutorial.tutorialCamera.transform, "Tutorial");

		GameAnalytics.NewDesignEvent("Tutorial:76:BuySticker");
		GameAnalytics.NewDesignEvent("Tutorial:77:ShowPopUp_13");
		tutorial.ShowCharacterPopUp(CharacterPopUp.Character.Mechanic, "MESSAGE_TUTORIAL_SHOP_GIVE_DECAL_LOOKS_AWESOME", delegate
		{
			GameAnalytics.NewDesignEvent("Tutorial:78:PushPopUp_13");
			tutorial.SetTarget(camera2D, backButon, backButon.gameObject);
			Tutorial.Enable(backButon.transform);
			onBackButtonClicked = OnBackFromDecalClciked;
		}
		);
	}

	public void OnBackFromDecalClciked()
	{
		switch (cont)
		{
			case 0:
				GameAnalytics.NewDesignEvent("Tutorial:79:PushButtonGoBack_2");
				break;
			case 1:
				GameAnalytics.NewDesignEvent("Tutorial:80:PushButtonGoBack_3");
				break;
			case 2:
				GameAnalytics.NewDesignEvent("Tutorial:81:PushButtonGoBack_4");
				break;
		}
		// Example: if two presses are needed to reach the main menu, the first sends event 79 with
		// cont 0 and the second sends event 80 with cont 1.
		cont++;

		TRN2Utils.DoOnNextFrame(this, delegate ()
		{
			Tutorial.Disable(menuBottomBar.transform);

			// Only moves on once the FSM has reached the main menu; otherwise onBackButtonClicked
			// stays set to this method and the next back press runs it again.
			if (menuState2.fsm.GetCurrentState() == menuState2.stateMainMenu)
			{
				tutorial.SetTarget(camera2D, menuBottomBar, careerButton);
				Tutorial.Disable(backButon.transform);
				Tutorial.Disable(menuBottomBar, careerButton);
				onBottomBarClicked = OnCareerClicked;
			}

		});


	}

	public void OnCareerClicked()
	{
		GameAnalytics.NewDesignEvent("Tutorial:82:PushButtonMap_3");
		GameAnalytics.NewDesignEvent("Tutorial:83:ShowMap_3");
		// An empty delegate rather than null, so later bar clicks do nothing instead of throwing.
		onBottomBarClicked = delegate () { };

		// Next frame, each build type highlights its own boss button through camera3D and disables
		// the tier node, and all three route to the same handler.
		TRN2Utils.DoOnNextFrame(this, delegate ()
		{
			//map tutorial
			switch(BuildManager.Instance.GetTypeBuild())
			{
				case TypeBuild.Dirt:
					tutorial.SetTarget(camera3D, dirtBossButton, dirtBossButton.gameObject);
					Tutorial.Disable(tierNode.transform);
					Tutorial.Enable(dirtBossButton.transform);
					dirtBossButton.onTouch += OnF1BossButtonClicked;
					break;
				case TypeBuild.Boat:
					tutorial.SetTarget(camera3D, boatBossButton, boatBossButton.gameObject);
					Tutorial.Disable(tierNode.transform);
					Tutorial.Enable(boatBossButton.transform);
					boatBossButton.onTouch += OnF1BossButtonClicked;
					break;
				default:
					tutorial.SetTarget(camera3D, f1BossButton, f1BossButton.gameObject);
					Tutorial.Disable(tierNode.transform);
					Tutorial.Enable(f1BossButton.transform);
					// This uses += and is never removed; later bar clicks do nothing, so this
					// step is reached once.
					f1BossButton.onTouch += OnF1BossButtonClicked;
					break;
			}
		});
	}

	/// <summary>
	/// Shared by the F1, dirt and boat boss buttons, and the button argument is ignored.
	/// </summary>
	public void OnF1BossButtonClicked(BoundingBoxButton _button)
	{
		GameAnalytics.NewDesignEvent("Tutorial:84:PushBossRace_2");
		GameAnalytics.NewDesignEvent("Tutorial:85:ShowComeOn_3");
		tutorial.SetTarget(camera2D, goButton, goButton.gameObject);
		Tutorial.Enable(goButton.transform);
		Tutorial.Disable(tierNode);
		// Subscribed with += here and never removed, so each call to this method adds one more
		// OnGoClicked handler.
		goButton.onTouch += OnGoClicked;
	}


	public void OnGoClicked(BoundingBoxButton _button)
	{
		GameAnalytics.NewDesignEvent("Tutorial:86:PushComeOn_3");
		GameAnalytics.NewDesignEvent("Tutorial:87:StartLoading_8");

		// Both handicap offsets for the upcoming race are set to -6; nothing else in the shown
		// code changes the tutorial state here.
		Blackboard.Instance.raceConfig.handicapSettings.handicapOffset = -6f;
		Blackboard.Instance.raceConfig.handicapSettings.hardPathOffset = -6f;

	}
}
