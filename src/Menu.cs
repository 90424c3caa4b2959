/*
 * Runs the game's menu screens as a state machine keyed by the static state field, each screen a
 * full-screen texture with invisible immediate-mode buttons over it, drawn in OnGUI. Start loads
 * the textures, builds GUIStyles sized from screen height, reads level unlock flags from
 * PlayerPrefs and registers callbacks on the game singleton's configuration and ads. Coins, the
 * current level and three upgrade levels persist in PlayerPrefs behind static properties. The
 * level screen spends coins on upgrades whose cost rises with level, and cost labels turn red when
 * unaffordable. Update maps Escape to the same back steps the on-screen back buttons take.
 */
using com.beltelor.LORVARELGame;
using UnityEngine;
using com.beltelor.LORVARELLib.Functional;

public class Menu : MonoBehaviour {
	/// <summary>
	/// Empty until the game's configuration resolves in Start, then holds it.
	/// </summary>
	Option<LORVARELConfig> config = F.none<LORVARELConfig>();
    /// <summary>
    /// Slots 1 to 15 are filled in Start from the "level"+i keys; slot 0 is never written.
    /// </summary>
    bool[] levelsUnlocked = new bool[16];

    /// <summary>
    /// Null until the ads callback in Start runs, which is why every use outside that callback
    /// checks for null first.
    /// </summary>
    TLPAds ads;

	/// <summary>
	/// Screen ids compared against the static state field in OnGUI, Update and the ads callback.
	/// </summary>
	public const int STATE_MAIN = 0;
	public const int STATE_CAR = 1;
	public const int STATE_LEVEL = 2;
	public const int STATE_LOSE = 3;
	public const int STATE_WIN = 4;
	public const int STATE_QUIT = 5;

	float btnSize;

	/// <summary>
	/// Hit areas for the three small main-screen buttons, computed once in Start from btnSize.
	/// </summary>
	Rect btn1Rect;
	Rect btn2Rect;
	Rect btn3Rect;

	/// <summary>
	/// Static, so it keeps its value across scene loads.
	/// </summary>
	static bool adShown = false;

	/// <summary>
	/// Everything here runs once per menu scene load, and the style setup must finish before OnGUI
	/// first draws.
	/// </summary>
	void Start () {
		// Restricts auto-rotation to the two landscape orientations, which the fixed width and
		// height fractions in OnGUI are laid out for.
		Screen.autorotateToLandscapeLeft = true;
		Screen.autorotateToLandscapeRight = true;
		Screen.autorotateToPortrait = false;
		Screen.autorotateToPortraitUpsideDown = false;
		// Keeps the screen on while the menu is idle.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		// Turns off GUILayout for this component, so OnGUI must position every control with an
		// explicit Rect.
		useGUILayout = false;
	
		yesNo = (Texture) Resources.Load("popup_yes_no");
		moreBtn = (Texture) Resources.Load("more games_button");
		rateBtn = (Texture) Resources.Load("rate button");
		noAds = (Texture) Resources.Load("no ads");
		mainMenu = (Texture) Resources.Load("Start window"); 
		selectCar = (Texture) Resources.Load("Choose car window");
		selectLevel = (Texture) Resources.Load("Choose level window");
		youLose = (Texture) Resources.Load("end_level_failed_window");
		youWin = (Texture) Resources.Load("end_you_win_window");
		btnTexture = (Texture) Resources.Load("SkyTexture");
		backTexture = (Texture) Resources.Load("back_button");
		medal = (Texture) Resources.Load ("medal");
		btnStyle = new GUIStyle ();
		btnStyle.alignment = TextAnchor.MiddleCenter;
		// Font sizes are fractions of screen height so text scales with the display; at 720 pixels
		// tall this is 36.
		btnStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.05f);
		btnStyle.fontStyle = FontStyle.Bold;

		textStyle = new GUIStyle ();
		textStyle.normal.textColor = textStyle.active.textColor = textStyle.hover.textColor
			= textStyle.focused.textColor = new Color (144f/256f, 212f/256f, 230f/256f);
		textStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.06f);
		// Truncates to one decimal: a levelTime of 12.37 gives FloorToInt(123.7) = 123, then 12.3,
		// so "12.3 seconds"; it is built once here, so results shows the value present when the
		// menu loaded.
		secondsText = (Mathf.FloorToInt(Drive.levelTime * 10)/10f) + " seconds";
		textStyle.fontStyle = FontStyle.Bold;

		// With a 720-pixel-tall screen btnSize is 108, giving btn1 at y 108 (129.6 wide), btn2 at
		// y 259.2 and btn3 at y 388.8, all near the right edge.
		btnSize = Screen.height * 0.15f;
		btn1Rect = new Rect (Screen.width - (btnSize * 1.5f), btnSize * 1, btnSize * 1.2f, btnSize);
		btn2Rect = new Rect (Screen.width - (btnSize * 1.4f), btnSize * 2.4f, btnSize, btnSize);
		btn3Rect = new Rect (Screen.width - (btnSize * 1.4f), btnSize * 3.6f, btnSize, btnSize);

		levelStyle = new GUIStyle ();
		levelStyle.normal.textColor = levelStyle.active.textColor = levelStyle.hover.textColor = 
			levelStyle.focused.textColor = Color.white;
		levelStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.135f);
		levelStyle.fontStyle = FontStyle.Bold;

		// Copying levelStyle keeps its white bold text; compLvlStyle and the three cost styles are
		// in turn copied from this one.
		coinsStyle = new GUIStyle(levelStyle);
		coinsStyle.fontSize = Mathf.RoundToInt(Screen.height * 0.1f);

		compLvlStyle = new GUIStyle(coinsStyle);
		compLvlStyle.alignment = TextAnchor.UpperRight;
		compLvlStyle.padding.right = Mathf.RoundToInt(Screen.height * 0.04f);
		compLvlStyle.padding.bottom = Mathf.RoundToInt(Screen.height * 0.08f);

		jumpCostStyle = new GUIStyle(coinsStyle);
		jumpCostStyle.alignment = TextAnchor.MiddleCenter;

		// Must follow the creation of jumpCostStyle, since the refresh writes into that style;
		// called earlier it would hit a null style. The same holds for the two refreshes below.
		refreshJumpUpgradeState();

		accCostStyle = new GUIStyle(coinsStyle);
		accCostStyle.alignment = TextAnchor.MiddleCenter;

		refreshAccUpgradeState();

		maxSpeedCostStyle = new GUIStyle(coinsStyle);
		maxSpeedCostStyle.alignment = TextAnchor.MiddleCenter;

		refreshMaxSpeedUpgradeState();

        // Forces the first level unlocked before the flags are read, so at least one level always
        // reads as unlocked.
        PlayerPrefs.SetInt("level1", 1);
		PlayerPrefs.Save ();
		for (int i = 1; i < 16; i++) {
			levelsUnlocked [i] = PlayerPrefs.GetInt ("level" + i, 0) == 1;
		}
	    var game = LORVARELGame.instance;
	    // Caches the configuration once it is available, possibly after Start has returned.
	    game.configuration.onSuccess(c => config = F.some(c));

        // Runs whenever ads become ready, so it checks the screen current at that moment: menu
        // screens get the start interstitial, win or lose screens the regular one.
        game.ads.onSuccess(_ads => {
            ads = _ads;
            if(state == STATE_MAIN || state == STATE_CAR || state == STATE_LEVEL) {
                ads.showStartInterstitial();
            }
            if(state == STATE_WIN || state == STATE_LOSE) {
                ads.showInterstitial();
            }
            // Banner visibility is decided by the "game.show-banner-in-menu" setting, and only
            // once both ads and configuration have resolved.
            game.configuration.onSuccess(cfg => {
                if (cfg.underlying.getBool("game.show-banner-in-menu")) {
                    ads.showBanner();
                } else {
                    ads.hideBanner();
                }
            });
            ads.stopMidgameInterstitials();
        });
	}

    /// <summary>
    /// Colors the jump cost red when it exceeds the coin balance; e.g. at jump level 2 the cost is
    /// 48, so a balance of 30 shows red.
    /// </summary>
    private void refreshJumpUpgradeState() {
        jumpCostStyle.normal.textColor = jumpCostStyle.active.textColor = jumpCostStyle.hover.textColor
            = jumpCostStyle.focused.textColor = getUpgradeCost(jumpLevel) > totalCoins ? Color.red : Color.white;
    }

    private void refreshAccUpgradeState() {
        accCostStyle.normal.textColor = accCostStyle.active.textColor = accCostStyle.hover.textColor =
            accCostStyle.focused.textColor = getUpgradeCost(accLevel) > totalCoins ? Color.red : Color.white;
    }

    private void refreshMaxSpeedUpgradeState() {
        maxSpeedCostStyle.normal.textColor = maxSpeedCostStyle.active.textColor = maxSpeedCostStyle.hover.textColor =
            maxSpeedCostStyle.focused.textColor = getUpgradeCost(maxSpeedLevel) > totalCoins ? Color.red : Color.white;
    }

    /// <summary>
    /// Unlike the other progress properties, the setter saves PlayerPrefs immediately.
    /// </summary>
    public static int totalCoins {
		get { 
			return PlayerPrefs.GetInt("totalCoins", 0);
		}

		set { 
			PlayerPrefs.SetInt("totalCoins", value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Stores the chosen car in Drive for the level scene, reports it to analytics, then moves to
	/// the level screen.
	/// </summary>
	private void doSelectCar(int carNr) {
		Drive.car = carNr;
        LORVARELGame.instance.analytics.Event("Action", "Picked car", "Car nr. " + carNr, carNr);

        state = STATE_LEVEL;
    }

	/// <summary>
	/// Each screen draws its background first and its buttons after; GUIStyle.none buttons with
	/// empty text draw nothing, so the textures give the look and the buttons only catch clicks.
	/// </summary>
	void OnGUI () {
		switch (state) {
		case STATE_MAIN:
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), mainMenu);
			GUI.DrawTexture(btn1Rect, noAds);
			GUI.DrawTexture(btn2Rect, rateBtn);
			GUI.DrawTexture(btn3Rect, moreBtn);

			if (GUI.Button(btn1Rect, "", GUIStyle.none)) {
				Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.gamepro");
			}
			if (GUI.Button(btn2Rect, "", GUIStyle.none)) {
				Application.OpenURL("http://play.google.com/store/apps/details?id=com.example.game");
			}
			if (GUI.Button(btn3Rect, "", GUIStyle.none)) {
				Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");
			}

			if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.2f, Screen.height * 0.3f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none)) {
				state = STATE_CAR;
			}
			// The quit interstitial appears only if ads have already resolved; the prompt opens
			// either way.
			if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.2f, Screen.height * 0.5f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none)) {
				state = STATE_QUIT;
                if (this.ads != null) this.ads.showQuitInterstitial();
            }

			break;
		case STATE_QUIT:
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), yesNo);
			// The left half of the prompt returns to the main screen and the right half quits the
			// application.
			if(GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.4f, Screen.height * 0.6f, Screen.width * 0.4f, Screen.height * 0.3f), "", GUIStyle.none)) {
				state = STATE_MAIN;
			}
			if(GUI.Button(new Rect(Screen.width / 2 + Screen.width * 0.02f, Screen.height * 0.6f, Screen.width * 0.4f, Screen.height * 0.3f), "", GUIStyle.none)) {
				Application.Quit();
			}

			break;
		case STATE_CAR:
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), selectCar);
			// Four cars in a two-by-two grid, left column at x minus 28 percent of width from
			// centre, right column at plus 3 percent.
			if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.28f, Screen.height * 0.255f, Screen.width * 0.25f, Screen.height * 0.23f), string.Empty, GUIStyle.none)) {
                doSelectCar(1);
			}
			if (GUI.Button(new Rect(Screen.width / 2 + Screen.width * 0.03f, Screen.height * 0.255f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none)) {
                doSelectCar(2);
			}
			if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.28f, Screen.height * 0.555f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none)) {
                doSelectCar(3);
			}
			if (GUI.Button(new Rect(Screen.width / 2 + Screen.width * 0.03f, Screen.height * 0.555f, Screen.width * 0.25f, Screen.height * 0.23f), "", GUIStyle.none)) {
                doSelectCar(4);
			}
			if (GUI.Button(new Rect(Screen.height * 0.05f, Screen.height * 0.1f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none)) {
				state = STATE_MAIN;
			}
			break;
		case STATE_LEVEL:
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), selectLevel);

			// The coin total is drawn beside a medal icon near the top right, and the current
			// level number to its left.
			GUI.DrawTexture(new Rect(Screen.width * 0.95f - Screen.height * 0.15f - Screen.height * 0.22f, Screen.height * 0.1f, Screen.height * 0.15f, Screen.height * 0.15f), medal);
			OGUI.DrawOutline(new Rect(Screen.width * 0.95f - Screen.height * 0.2f, Screen.height * 0.12f, Screen.height * 0.2f, Screen.height * 0.15f), totalCoins.ToString(), coinsStyle, new Color(0.59765625f, 0.2734375f, 0.05859375f));

			OGUI.DrawOutline(new Rect(Screen.width / 2 + Screen.width * 0.1f, Screen.height * 0.1f, Screen.width * 0.4f, Screen.height * 0.1f), level.ToString(), levelStyle, new Color(0.59765625f, 0.2734375f, 0.05859375f));

			float buttonXSize = Screen.width * 0.29f;
			float buttonYSize = Screen.height * 0.37f;
			Color outlineColor = new Color(0.59765625f, 0.2734375f, 0.05859375f);

			Rect JumpRect = new Rect(Screen.width * 0.05f, Screen.height * 0.28f, buttonXSize, buttonYSize);
			// The medal icon is a quarter of the button height; at 720 pixels tall buttonYSize is
			// 266.4, so the medal is 66.6 square.
			float medalHeightWidth = JumpRect.height*0.25f;
			OGUI.DrawOutline(JumpRect, jumpLevel.ToString(), compLvlStyle, outlineColor);
			// The medal and its cost label sit directly under the upgrade button, the cost box
			// twice the medal's width and starting just to its right.
			Rect medalRect = new Rect(JumpRect.x + JumpRect.width/2 - medalHeightWidth * 2.1f, JumpRect.y + JumpRect.height, medalHeightWidth, medalHeightWidth);
			OGUI.DrawOutline(new Rect(medalRect.x + medalRect.width * 1.1f, medalRect.y, medalRect.width * 2f, medalRect.height), getUpgradeCost(jumpLevel).ToString(), jumpCostStyle, outlineColor);
			GUI.DrawTexture(medalRect, medal);

			if (GUI.Button(JumpRect, "", GUIStyle.none)) {
				upgradeJump();
			}

			Rect AccRect = new Rect(Screen.width * 0.065f + buttonXSize, Screen.height * 0.28f, buttonXSize, buttonYSize);
			OGUI.DrawOutline(AccRect, accLevel.ToString(), compLvlStyle, outlineColor);
			medalRect = new Rect(AccRect.x + AccRect.width/2 - medalHeightWidth * 2.1f, AccRect.y + AccRect.height, medalHeightWidth, medalHeightWidth);
			OGUI.DrawOutline(new Rect(medalRect.x + medalRect.width * 1.1f, medalRect.y, medalRect.width * 2f, medalRect.height), getUpgradeCost(accLevel).ToString(), accCostStyle, outlineColor);
			GUI.DrawTexture(medalRect, medal);

			if (GUI.Button(AccRect, "", GUIStyle.none)) {
				upgradeAccelerometer();
			}

			Rect maxSpeedRect = new Rect(Screen.width * 0.08f + buttonXSize * 2, Screen.height * 0.28f, buttonXSize, buttonYSize);
			OGUI.DrawOutline(maxSpeedRect, maxSpeedLevel.ToString(), compLvlStyle, outlineColor);
			medalRect = new Rect(maxSpeedRect.x + maxSpeedRect.width/2 - medalHeightWidth * 2.1f, maxSpeedRect.y + maxSpeedRect.height, medalHeightWidth, medalHeightWidth);
			OGUI.DrawOutline(new Rect(medalRect.x + medalRect.width * 1.1f, medalRect.y, medalRect.width * 2f, medalRect.height), getUpgradeCost(maxSpeedLevel).ToString(), maxSpeedCostStyle, outlineColor);
			GUI.DrawTexture(medalRect, medal);

			if (GUI.Button(maxSpeedRect, "", GUIStyle.none)) {
				upgradeMaxSpeed();
			}

			// The bottom-right corner starts the "Level" scene with the car and upgrades chosen so
			// far.
			if (GUI.Button(new Rect(Screen.width - Screen.height * 0.25f, Screen.height * 0.75f, Screen.height * 0.25f, Screen.height * 0.25f), "", GUIStyle.none)) {
				Application.LoadLevel("Level");
			}
			
			if (GUI.Button(new Rect(Screen.height * 0.05f, Screen.height * 0.1f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none)) {
				state = STATE_CAR;
			}
			break;
		case STATE_LOSE:
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), youLose);

			// Retry reloads the "Level" scene with the same car and level.
			if (GUI.Button(new Rect(Screen.width / 2 - Screen.width * 0.25f, Screen.height * 0.6f, Screen.width * 0.5f, Screen.height * 0.2f), "", GUIStyle.none)) {
				Application.LoadLevel("Level");
			}
			if (GUI.Button(new Rect(Screen.height * 0.05f, Screen.height * 0.1f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none)) {
				state = STATE_LEVEL;
			}
			// Drawn after the buttons so the time and points appear over the lose texture.
			results ();
			break;
		case STATE_WIN:
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), youWin);
			results();
			// On the win screen both the continue area and the back button lead to the level
			// screen.
			if (GUI.Button(new Rect(Screen.width * 0.3f, Screen.height * 0.6f, Screen.width * 0.4f, Screen.height * 0.2f), "", GUIStyle.none)) {
				state = STATE_LEVEL;
			}
			if (GUI.Button(new Rect(Screen.height * 0.05f, Screen.height * 0.1f, Screen.height * 0.15f, Screen.height * 0.15f), backTexture, GUIStyle.none)) {
				state = STATE_LEVEL;
			}
			break;
		default:
			break;
		}
	}

	/// <summary>
	/// Stored under "cLevel" and defaults to 1 when the key is absent.
	/// </summary>
	public static int level {
		get { 
			return PlayerPrefs.GetInt("cLevel", 1);
		}
		set { 
			PlayerPrefs.SetInt("cLevel", value);
		}
	}

    /// <summary>
    /// Cost is 25 per level above 1 plus 10 times level to the power 1.2, rounded: level 1 costs
    /// 10, level 2 costs 25 + 22.97 = 48, level 3 costs 50 + 37.37 = 87.
    /// </summary>
    private int getUpgradeCost(int upgradeLevel) {
        return Mathf.RoundToInt(((upgradeLevel - 1) * 25) + 10f * Mathf.Pow(upgradeLevel, 1.2f));
    }

	public static int jumpLevel {
		get { 
			return PlayerPrefs.GetInt("jumpLevel", 1);
		}
		set { 
			PlayerPrefs.SetInt("jumpLevel", value);
		}
	}
	public static int accLevel {
		get { 
			return PlayerPrefs.GetInt("accLevel", 1);
		}
		set { 
			PlayerPrefs.SetInt("accLevel", value);
		}
	}
	/// <summary>
	/// Stored under the key "maxSpeed", which differs from the property name; the default of 1
	/// matches the other upgrades.
	/// </summary>
	public static int maxSpeedLevel {
		get { 
			return PlayerPrefs.GetInt("maxSpeed", 1);
		}
		set { 
			PlayerPrefs.SetInt("maxSpeed", value);
		}
	}

	/// <summary>
	/// The cost is taken from the level before the increment; e.g. 50 coins at jump level 2 pays
	/// 48, leaving 2 coins and level 3.
	/// </summary>
	private void upgradeJump() {
		if (totalCoins >= getUpgradeCost(jumpLevel)) {
			totalCoins -= getUpgradeCost(jumpLevel);
			jumpLevel++;
            LORVARELGame.instance.analytics.Event("Action", "Upgraded", "Jump", 1);
            // Refreshes all three labels because the coin balance changed, which can make the
            // other upgrades unaffordable too.
            refreshAllUpgradeStates();
		}
	}

	private void upgradeAccelerometer() {
		if (totalCoins >= getUpgradeCost(accLevel)) {
			totalCoins -= getUpgradeCost(accLevel);
			accLevel++;
            LORVARELGame.instance.analytics.Event("Action", "Upgraded", "Accelerometer", 2);
            refreshAllUpgradeStates();
		}
	}

	private void upgradeMaxSpeed() {
		if (totalCoins >= getUpgradeCost(maxSpeedLevel)) {
			totalCoins -= getUpgradeCost(maxSpeedLevel);
            maxSpeedLevel++;
            LORVARELGame.instance.analytics.Event("Action", "Upgraded", "MaxSpeed", 3);
            refreshAllUpgradeStates();
		}
	}

    /// <summary>
    /// Each refresh compares one upgrade's cost with the current coin total and writes red or white
    /// into that upgrade's style.
    /// </summary>
    private void refreshAllUpgradeStates() {
        refreshAccUpgradeState();
        refreshJumpUpgradeState();
        refreshMaxSpeedUpgradeState();
    }
		

    /// <summary>
    /// Shared by the win and lose screens: the time text from Start on one row and
    /// Drive.levelPoints read each frame on the row below.
    /// </summary>
    private void results() {
        OGUI.DrawOutline(new Rect(Screen.width / 2 - Screen.width * 0.02f, Screen.height * 0.38f, Screen.width * 0.4f, Screen.height * 0.1f), secondsText, textStyle, new Color(48f/256f, 121f/256f, 143f/256f));
		OGUI.DrawOutline(new Rect(Screen.width / 2 - Screen.width * 0.02f, Screen.height * 0.46f, Screen.width * 0.4f, Screen.height * 0.1f), Drive.levelPoints.ToString(), textStyle, new Color(48f/256f, 121f/256f, 143f/256f));
	}

	/// <summary>
	/// Static, so it keeps its value across scene loads and Start, OnGUI and Update all read the
	/// same screen.
	/// </summary>
	public static int state = STATE_MAIN;
    private static int count = 1;

	/// <summary>
	/// Loaded by name from Resources in Start.
	/// </summary>
	Texture mainMenu;
    Texture rateBtn;
    Texture moreBtn;
    Texture noAds;
    Texture yesNo;
	Texture selectCar;
	Texture selectLevel;
	Texture backTexture;
	Texture medal;
	Texture youLose;
	Texture youWin;
	Texture btnTexture;

	bool shown = false;

	float cooldown = 0.5f;


	GUIStyle btnStyle;
	GUIStyle textStyle;
	GUIStyle levelStyle;
	GUIStyle coinsStyle;
	GUIStyle compLvlStyle;

	/// <summary>
	/// Text colors of these three are rewritten by the refresh methods whenever affordability may
	/// change.
	/// </summary>
	GUIStyle jumpCostStyle;
	GUIStyle accCostStyle;
	GUIStyle maxSpeedCostStyle;

	/// <summary>
	/// Set once in Start from Drive.levelTime.
	/// </summary>
	string secondsText;

    private void Update() {
		// Counts down by frame time while positive.
		if(cooldown > 0) {
			cooldown -= Time.deltaTime;
		}


        // Escape steps back one screen. From the main screen it opens the quit prompt with an
        // quit interstitial, and from the quit prompt it returns to the main screen.
        if (Input.GetKeyDown(KeyCode.Escape)) {
            // Win and lose step back to the level screen, the level screen to car choice, car
            // choice to the main screen.
            if (state == STATE_WIN || state == STATE_LOSE) {
                state = STATE_LEVEL;
            } else if (state == STATE_LEVEL) {
                state = STATE_CAR;
            } else if (state == STATE_CAR) {
                state = STATE_MAIN;
            } else if (state == STATE_MAIN) {
                state = STATE_QUIT;
                if (ads != null) ads.showQuitInterstitial();
            } else {
                state = STATE_MAIN;
            }
        }
    }
}
