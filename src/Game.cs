/*
 * Runs one arena match: it spawns the players, counts down to start or resume play, and shows
 * pause and end-of-match menus through immediate-mode GUI. It then fades either to a reset match
 * or back to the menu scene. Update advances several flag-driven state machines each frame (GUI
 * fade, camera fade, camera orbit, menu panel slide, countdown, slow-down on stop, volume), while
 * OnGUI draws from rects built by InitializeGUIElements. Shared flags such as gameStarted,
 * gameIsPaused, gameIsOver, countdown and resettingGame decide which branch each step takes. The
 * timer calls OnTimeOver when time runs out, which ranks scores and starts an orbiting camera over
 * the remaining players. Most animation uses unscaled time because Time.timeScale is driven to
 * zero while stopped.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tools;

public class Game : MonoBehaviour
{
	// ---------------------------------------------------------------- Inspector variables

	public GameObject[] PlayerPrefab;
	public GameObject[] PowerupPrefabs;
	/// <summary>
	/// PlayerObjects and Players are replaced in Awake by arrays sized to
	/// InterSceneOptions.NumberOfPlayers; index i pairs a player with SpawnPoints[i] and
	/// r_PlayerInfoBoxes[i].
	/// </summary>
	public GameObject[] PlayerObjects;
	public Player[] Players;

	public Transform[] SpawnPoints;
	/// <summary>
	/// RespawnEffects is indexed with the same random index as RespawnPoints, so it needs at least
	/// as many entries.
	/// </summary>
	public Transform[] RespawnPoints;
	public EffectHandler[] RespawnEffects;

	public List<PowerupSpawn> PowerupSpawns;

	public GameObject TimerPrefab;
	public Camera SideCamera;
	public SkyboxCamera SkyboxCamera;

	/// <summary>
	/// Indexed 3, 2, 1, 0 as the label goes "3", "2", "1", "GO!", so at least four clips are
	/// needed.
	/// </summary>
	public AudioClip[] CountdownClips;
	public AudioSource Comp_AudioSource_Countdown;

	// ---------------------------------------------------------------- Private Components

	private Camera mainCamera;
	/// <summary>
	/// Child renderer of the main camera whose material alpha is faded to black between camera
	/// orbit targets.
	/// </summary>
	private MeshRenderer Comp_BlackScreen_MeshRenderer;

	// ---------------------------------------------------------------- Private Variables

	private Timer timer;

	/// <summary>
	/// Pose captured in Awake and restored by ResetGame after the end-of-match orbit has moved the
	/// camera.
	/// </summary>
	private Vector3 cameraInitialPosition;
	private Quaternion cameraInitialRotation;

	// ---------------------------------------------------------------- Public Variables

	public bool DBNoCountdown;

	public float DoorSpeed;
	public float DoorOpenDelay;
	/// <summary>
	/// While true, DoorAction slides both menu panels off screen and DrawOptionsGUI disables the
	/// buttons.
	/// </summary>
	private bool openingDoor;

	private enum AfterFadeDestination { None = 0, Game_PlayAgain = 1, Menu_PlayerSelection = 2, Menu_ArenaSelection = 3 }
	/// <summary>
	/// Set when a GUI fade-in starts and acted on once the overlay reaches full alpha; None does
	/// nothing.
	/// </summary>
	private AfterFadeDestination afterFadeDestination;

	public float GUIFadeSpeed;
	public float CameraFadeSpeed;
	public float CameraOrbitingTime;
	public float BlackScreenTime;
	/// <summary>
	/// Gates DrawBlackScreen, and also blocks pausing in GamePauseDetection while the overlay is
	/// up.
	/// </summary>
	private bool blackScreenOn;

	private bool guiFadeIn;
	private bool guiFadeOut;
	private bool cameraFadeIn;
	private bool cameraFadeOut;

	private bool cameraOrbiting;
	public float cameraOrbitRadius;
	public float cameraOrbitHeight;
	public float cameraOrbitSpeed;
	public float cameraOrbitAngleChange;
	private List<Transform> playersToOrbitAround = new List<Transform>();
	private Vector3 cameraOrbitNextPosition;
	/// <summary>
	/// Radians, kept in [0, 2π) by CameraOrbiting; it persists across targets, so each new target
	/// is viewed from where the last orbit left off.
	/// </summary>
	private float cameraOrbitAngle;
	/// <summary>
	/// Index into playersToOrbitAround; reset to 0 by ResetGame.
	/// </summary>
	private short cameraOrbitIndex;  

	private int playerInfoBoxIterator;

	private float playerRespawnTime;
	/// <summary>
	/// Unscaled seconds since the current countdown began; 0 marks a fresh countdown.
	/// </summary>
	private float countdownTime;
	
	private float soundLevel;
	/// <summary>
	/// Quarter of soundLevel, the volume used while the game is paused or over.
	/// </summary>
	private float soundLevelLow;

	private bool countdown;
	private bool gameStarted;
	private bool gameIsOver;
	private bool gameIsPaused;
	private bool showGameMenu;
	private bool resettingGame;

	// ---------------------------------------------------------------- GUI

	public Texture BlackScreenTexture;
	/// <summary>
	/// The camera-fade alpha; storedGUIColor separately holds the GUI overlay alpha.
	/// </summary>
	private Color blackScreenColor = new Color(0.0f, 0.0f, 0.0f, 0.0f);

	private int lastScreenWidth;
	private int lastScreenHeight;
	/// <summary>
	/// Resting x positions the panels slide toward in OnGameStop, set by InitializeGUIElements.
	/// </summary>
	private float targetScoreBoardBoxX;
	private float targetOptionsBoxX;
	private bool showSoundSlider;

	public GUISkin PlayerInfoBoxSkin;
	public GUISkin ScoreBoardBoxSkin;
	public GUISkin OptionsBoxSkin;
	public GUISkin CountdownSkin;
	public GUISkin SoundButtonSkin;
	public GUISkin SoundOffButtonSkin;
	public GUISkin FullscreenButtonSkin;
	public GUISkin MenuKeyTipSkin;
	private GUISkin backupSkin;

	private Rect r_ScoreBoardBox;
	private Rect r_MenuKeyLabel;
	private Rect r_OptionsBox;
	private Rect r_TimerLabel;
	private Rect r_CountdownLabel;
	private Rect r_PlayAgainButton;
	private Rect r_ChangeArenaButton;
	private Rect r_ChangePlayersButton;
	private Rect r_Sound;
	private Rect r_SoundSlider;
	private Rect r_Fullscreen;

	private Rect r_Pause_ResumeGameButton;
	private Rect r_Pause_ChangeArenaButton;
	private Rect r_Pause_ChangePlayersButton;
	private Rect r_Pause_PlayAgainButton;

	private Rect r_BlackScreen;

	private Rect[] r_PlayerInfoBoxes;
	/// <summary>
	/// Fixed to MaxAllowedPlayers slots; OnTimeOver fills the first slots in score order.
	/// </summary>
	private Rect[] r_PlayerScores = new Rect[PlayerInfo.MaxAllowedPlayers];

	private Color storedGUIColor = Color.clear;
	private Color[] c_PlayerScores = new Color[PlayerInfo.MaxAllowedPlayers];

	private string[] s_PlayerScores = new string[PlayerInfo.MaxAllowedPlayers];
	private string s_MenuKeyLabel = "'ENTER' to open Menu";
	private string s_Countdown3 = "3";
	private string s_Countdown2 = "2";
	private string s_Countdown1 = "1";
	private string s_Countdown0 = "GO!";
	private string s_CountdownValue = "3";
	private string s_ResumeGame = "Resume";
	private string s_PlayAgain = "Play Again!";
	private string s_ChangeArena = "Arena Selection";
	private string s_ChangePlayers = "Player Settings";

	// ---------------------------------------------------------------- Properties

	float SoundLevel
	{
		get { return soundLevel; }
		// Storing the level also derives the low level (0.8 gives 0.2) and drops the listener
		// there at once. ControlAudioSourceVolume then eases it back up to soundLevel while play
		// runs. The value is copied into InterSceneOptions so the next scene keeps it.
		set
		{
			soundLevel = value;
			soundLevelLow = 0.25f * value;
			AudioListener.volume = soundLevelLow;

			InterSceneOptions.SoundLevel = soundLevel;
		}
	}
	
	// ---------------------------------------------------------------- Awake Start & Update

	void Awake()
	{
		// Order matters: this allocates Players before SpawnPlayers fills it, and the GUI layout
		// reads NumberOfPlayers.
		InitializeComponentsAndObjects();
		InitializeGUIElements();
		InitializeBlackScreen();

		SpawnPlayers();
	}

	void Start()
	{
		// The first countdown starts 2 seconds in, while the initial black overlay fades out.
		Invoke("StartCountdown", 2f);
	}

	void Update()
	{
		// CameraFading may call CameraOrbiting itself on the frame a fade completes, so the orbit
		// step can run twice that frame.
		GUIFading();
		CameraFading();
		CameraOrbiting();

		DoorAction();

		Countdown();
		OnGameStop();
		CheckScreenResolution();
		GamePauseDetection();
		ControlAudioSourceVolume();
	}

	// ---------------------------------------------------------------- Draw GUI

	void OnGUI()
	{
		DrawTimer();
		DrawCountdown();
		DrawPlayerInfoGUI();
		DrawScoreBoardGUI();
		DrawOptionsGUI();

		DrawBlackScreen(storedGUIColor);

		// This render call must be after drawing the GUI elements (so the GUI is NOT rendered in this camera's viewport)
		if (Event.current.type == EventType.Repaint && !gameIsPaused && gameStarted)
			SideCamera.Render();
	}

	/// <summary>
	/// Each player gets the box at its own index in the eight-slot layout.
	/// </summary>
	void DrawPlayerInfoGUI()
	{
		GUI.skin = PlayerInfoBoxSkin;

		for (playerInfoBoxIterator = 0; playerInfoBoxIterator < InterSceneOptions.NumberOfPlayers; playerInfoBoxIterator++)
			GUI.Box(r_PlayerInfoBoxes[playerInfoBoxIterator], Players[playerInfoBoxIterator].GetPlayerInfoString());
	}

	void DrawScoreBoardGUI()
	{
		// The current skin is saved and restored so later draw calls keep the skin they expect.
		backupSkin = GUI.skin;
		GUI.skin = ScoreBoardBoxSkin;

		if (showGameMenu && gameIsOver)
		{
			GUI.Box(r_ScoreBoardBox, string.Empty);

			GUI.BeginGroup(r_ScoreBoardBox);
			// Buttons here are display only; slots past the player count were tinted white by
			// OnTimeOver or InitializeGUIElements.
			for (int i = 0; i < r_PlayerScores.Length; i++)
			{
				GUI.color = c_PlayerScores[i];
				GUI.Button(r_PlayerScores[i], s_PlayerScores[i]);
				GUI.color = Color.white;
			}
			GUI.EndGroup();
		}

		GUI.skin = backupSkin;
	}

	void DrawOptionsGUI()
	{
		if (showGameMenu)
		{
			backupSkin = GUI.skin;
			GUI.skin = OptionsBoxSkin;

			GUI.Box(r_OptionsBox, string.Empty);
			// Disabling buttons during the overlay or panel slide stops a second choice from being
			// made mid-transition.
			GUI.enabled = !blackScreenOn && !openingDoor;

			if (gameIsOver)
			{
				GUI.BeginGroup(r_OptionsBox);

				if (GUI.Button(r_PlayAgainButton, s_PlayAgain))
					EndGameAction(EndGame.PlayAgain);
				if (GUI.Button(r_ChangeArenaButton, s_ChangeArena))
					EndGameAction(EndGame.ChangeArena);
				if (GUI.Button(r_ChangePlayersButton, s_ChangePlayers))
					EndGameAction(EndGame.ChangePlayers);
				GUI.skin = SoundLevel == 0 ? SoundOffButtonSkin : SoundButtonSkin;
				if (GUI.Button(r_Sound, string.Empty))
					showSoundSlider = !showSoundSlider;
				GUI.skin = FullscreenButtonSkin;
				if (GUI.Button(r_Fullscreen, string.Empty))
				{
					// 1440p fullscreen, 800x450 windowed
					if (!Screen.fullScreen)
						Screen.SetResolution(2560, 1440, true);
					else
						Screen.SetResolution(800, 450, false);
					// Rects are rebuilt for the new size; CheckScreenResolution also rebuilds
					// whenever the stored size differs from the screen's.
					InitializeGUIElements();
				}
				if (showSoundSlider)
					SoundLevel = GUI.HorizontalSlider(r_SoundSlider, SoundLevel, 0f, 1f);

				GUI.EndGroup();
			}
			else
			{
				GUI.BeginGroup(r_OptionsBox);

				if (GUI.Button(r_Pause_ResumeGameButton, s_ResumeGame))
				{
					// Once the match has started, resuming goes through the countdown, and
					// Countdown calls ResumeGame at "GO!". Before the start, it unpauses directly
					// and slides the panels away.
					if (gameStarted)
						StartCountdown();
					else
					{
						ResumeGame();
						StartDoorOpening();
					}
					showSoundSlider = false;
				}
				if (GUI.Button(r_Pause_PlayAgainButton, s_PlayAgain))
				{
					// Ending the match first sets gameIsOver, cancels powerup spawns and fills
					// scores. EndGameAction's StopAllCoroutines then cancels the camera fade that
					// OnTimeOver scheduled.
					OnTimeOver();
					EndGameAction(EndGame.PlayAgain);
				}
				if (GUI.Button(r_Pause_ChangeArenaButton, s_ChangeArena))
					EndGameAction(EndGame.ChangeArena);
				if (GUI.Button(r_Pause_ChangePlayersButton, s_ChangePlayers))
					EndGameAction(EndGame.ChangePlayers);
				GUI.skin = SoundLevel == 0 ? SoundOffButtonSkin : SoundButtonSkin;
				if (GUI.Button(r_Sound, string.Empty))
					showSoundSlider = !showSoundSlider;
				GUI.skin = FullscreenButtonSkin;
				if (GUI.Button(r_Fullscreen, string.Empty))
				{
					// 1440p fullscreen, 800x450 windowed
					if (!Screen.fullScreen)
						Screen.SetResolution(2560, 1440, true);
					else
						Screen.SetResolution(800, 450, false);
					InitializeGUIElements();
				}
				if (showSoundSlider)
					SoundLevel = GUI.HorizontalSlider(r_SoundSlider, SoundLevel, 0f, 1f);

				GUI.EndGroup();
			}

			GUI.enabled = true;
			GUI.skin = backupSkin;
		}
	}

	void DrawTimer()
	{
		// Nothing is drawn until the timer reports it has been initialized in Awake.
		if (timer.IsInitialized)
		{
			GUI.skin = PlayerInfoBoxSkin;
			GUI.Label(r_TimerLabel, timer.ToString());

			GUI.skin = MenuKeyTipSkin;
			GUI.Label(r_MenuKeyLabel, s_MenuKeyLabel);
		}
	}

	void ResetGUIPositions()
	{
		// Both panels are put 10 px beyond the left and right screen edges, the same off-screen
		// positions DoorAction slides them to.
		r_ScoreBoardBox.x = -10f - r_ScoreBoardBox.width;
		r_OptionsBox.x = Screen.width + 10f;
	}

	void DrawCountdown()
	{
		// Draw Countdown
		if (countdown)
		{
			GUI.skin = CountdownSkin;
			GUI.Label(r_CountdownLabel, s_CountdownValue);
		}
	}

	void CheckScreenResolution()
	{
		if (lastScreenWidth != Screen.width || lastScreenHeight != Screen.height)
			InitializeGUIElements();
	}

	void DrawBlackScreen(Color guiColor)
	{
		if (blackScreenOn)
		{
			Color temp = GUI.color;
			// The overlay is tinted with the passed colour, so its alpha sets the overlay opacity;
			// the previous GUI colour is restored afterwards.
			GUI.color = guiColor;

			GUI.DrawTexture(r_BlackScreen, BlackScreenTexture, ScaleMode.ScaleAndCrop);

			GUI.color = temp;
		}
	}

	void StartGUIFadeIn(AfterFadeDestination destination)
	{
		// Setting resettingGame stops OnGameStop and the low-volume branch, so
		// ControlAudioSourceVolume fades sound toward silence while guiFadeIn is set.
		resettingGame = true;
		blackScreenOn = true;
		guiFadeIn = true;
		afterFadeDestination = destination;
	}

	void StartGUIFadeOut()
	{
		guiFadeIn = false;
		guiFadeOut = true;
		// Runs 0.5 s after ResetGame; clearing gameIsOver makes the reset match playable again.
		gameIsOver = false;
		resettingGame = false;
	}
	
	void GUIFading()
	{
		if (guiFadeIn)
		{
			// The lerp aims at 1.01 because it only approaches its target, so aiming past 1 lets
			// alpha actually reach 1. For example, alpha 0.5 with speed 2 and a 0.1 s frame gives
			// t 0.2 and alpha 0.602. Unscaled time keeps it moving while timeScale is 0.
			storedGUIColor.a = Mathf.Lerp(storedGUIColor.a, (1f + 0.01f), GUIFadeSpeed * Time.unscaledDeltaTime);
			if (storedGUIColor.a >= 1f)
			{
				guiFadeIn = false;

				switch (afterFadeDestination)
				{
					case AfterFadeDestination.Menu_ArenaSelection:
						// Scene 0 is loaded, and TargetMenu tells it which screen to open.
						InterSceneOptions.TargetMenu = MenuGUI.Menu.ArenaSelection;
						ChangeScene(0);
						break;
					case AfterFadeDestination.Menu_PlayerSelection:
						InterSceneOptions.TargetMenu = MenuGUI.Menu.PlayerSelection;
						ChangeScene(0);
						break;
					case AfterFadeDestination.Game_PlayAgain:
						// The reset happens under a fully black overlay, and the fade-out is
						// delayed half a second.
						ResetGame();
						Invoke("StartGUIFadeOut", 0.5f);
						break;
				}
			}
		}
		else if (guiFadeOut)
		{
			// This uses scaled time, unlike the fade-in; ResetGame sets timeScale to 1 before the
			// fade-out starts.
			storedGUIColor.a = Mathf.Lerp(storedGUIColor.a, -0.01f, GUIFadeSpeed * Time.deltaTime);
			if (storedGUIColor.a <= 0f)
			{
				guiFadeOut = false;
				blackScreenOn = false;
			}
			else if (storedGUIColor.a <= 0.01f)
				blackScreenOn = false;
		}
	}

	void CameraFading()
	{
		if (cameraFadeIn)
		{
			// At full black the skybox camera is switched off, the fade-out is scheduled, and the
			// camera moves to the next orbit target. The fade-out then schedules the next fade-in,
			// so the camera cycles through players in score order.
			blackScreenColor.a = Mathf.Lerp(blackScreenColor.a, (1f + 0.1f), CameraFadeSpeed * Time.unscaledDeltaTime);
			Comp_BlackScreen_MeshRenderer.sharedMaterial.color = blackScreenColor;

			if (blackScreenColor.a >= 1f)
			{
				if (SkyboxCamera.IsActive)
				{
					SkyboxCamera.Activate(false);
					SkyboxCamera.transform.localRotation = Quaternion.Euler(Vector3.zero);
				}

				cameraFadeIn = false;
				StartCoroutine("StartCameraFadeOut", BlackScreenTime);

				if (cameraOrbiting)
				{
					// With a single target the index stays at 0.
					if (playersToOrbitAround.Count > 1)
					{
						cameraOrbitIndex++;
						if (cameraOrbitIndex >= playersToOrbitAround.Count)
							cameraOrbitIndex = 0;
					}
				}
				else
					cameraOrbiting = true;

				// The camera snaps straight to the orbit offset so it does not glide across the
				// arena. For example, angle 0 with radius 5 and height 3 puts it at the target
				// plus (5, 3, 0).
				mainCamera.transform.position = playersToOrbitAround[cameraOrbitIndex].position;
				mainCamera.transform.Translate(Mathf.Cos(cameraOrbitAngle) * cameraOrbitRadius, cameraOrbitHeight, Mathf.Sin(cameraOrbitAngle) * cameraOrbitRadius, Space.World);

				CameraOrbiting();
			}
		}
		else if (cameraFadeOut)
		{
			blackScreenColor.a = Mathf.Lerp(blackScreenColor.a, -0.1f, CameraFadeSpeed * Time.unscaledDeltaTime);
			Comp_BlackScreen_MeshRenderer.sharedMaterial.color = blackScreenColor;

			if (blackScreenColor.a <= 0f)
			{
				cameraFadeOut = false;

				// With one target the camera just keeps orbiting, with no further fades.
				if (playersToOrbitAround.Count > 1)
					StartCoroutine("StartCameraFadeIn", CameraOrbitingTime);
			}
		}
	}

	/// <summary>
	/// Time is counted manually in unscaled seconds rather than with WaitForSeconds, so the delay
	/// still elapses while timeScale is 0. It is started by name so ResetGame can stop it by name.
	/// </summary>
	IEnumerator StartCameraFadeIn(float delay)
	{
		float time = 0f;

		while (time < delay)
		{
			time += Time.unscaledDeltaTime;
			yield return null;
		}

		cameraFadeIn = true;
	}

	IEnumerator StartCameraFadeOut(float delay)
	{
		float time = 0f;

		while (time < delay)
		{
			time += Time.unscaledDeltaTime;
			yield return null;
		}

		cameraFadeOut = true;
	}

	void ChangeScene(int sceneIndex)
	{
		// Time.timeScale is global, so it is restored before the menu scene loads.
		Time.timeScale = 1f;
		Application.LoadLevel(sceneIndex);
	}

	void StartGame()
	{
		// Players stay frozen from spawn or reset until this point, which Countdown reaches at
		// "GO!".
		foreach (Player player in Players)
			player.AllowActions(true, true);

		timer.StartTicking();

		foreach (PowerupSpawn spawn in PowerupSpawns)
			spawn.InvokePowerupSpawn(5f);

		gameStarted = true;
	}

	void GamePauseDetection()
	{
		if (!gameIsOver)
		{
			// Return pauses a running match that is not behind the overlay, or a countdown already
			// under way. In any other state Return starts a countdown, which later resumes or
			// starts play. Input is ignored once the match is over.
			if (gameStarted && (countdown || (!gameIsPaused && !blackScreenOn)))
			{
				if (Input.GetKeyDown(KeyCode.Return))
					PauseGame();
			}
			else
			{
				if (Input.GetKeyDown(KeyCode.Return))
					StartCountdown();
			}
		}
	}
	
	void PauseGame()
	{
		gameIsPaused = true;
		showGameMenu = true;
		openingDoor = false;
		// timeScale drops to 0 at once, and clearing openingDoor halts any panel slide so
		// OnGameStop can slide the panels back in.
		Time.timeScale = 0f;
		timer.StopTicking();
		StopCountdown();
	}

	void ResumeGame()
	{
		gameIsPaused = false;
		Time.timeScale = 1f;
		if (gameStarted)
			timer.StartTicking();
	}

	void OnGameStop()
	{
		// While paused or over, timeScale is eased 2% of the way to zero each frame (1, 0.98,
		// 0.9604…), so it falls below 0.3 after about 60 frames and the menu appears.
		if (!resettingGame)
		{
			if (gameIsPaused || gameIsOver)
			{
				if (Time.timeScale > 0f)
					Time.timeScale = Mathf.Lerp(Time.timeScale, 0f, 0.02f);

				if (!showGameMenu)
				{
					if (Time.timeScale < 0.3f)
						showGameMenu = true;
				}
				else
				{
					if (!openingDoor && !countdown)
					{
						if (gameIsOver)
						{
							// Each lerp aims 5 px past its resting x, so the ease crosses the 1 px
							// stop threshold instead of creeping toward it forever.
							if (r_ScoreBoardBox.x < (targetScoreBoardBoxX + 1f))
								r_ScoreBoardBox.x = Mathf.Lerp(r_ScoreBoardBox.x, targetScoreBoardBoxX + 5f, 1.3f * Time.unscaledDeltaTime);
						}

						if (r_OptionsBox.x > (targetOptionsBoxX - 1f))
							r_OptionsBox.x = Mathf.Lerp(r_OptionsBox.x, targetOptionsBoxX - 5f, 1.3f * Time.unscaledDeltaTime);
					}
				}
			}
		}
	}

	void OnTimeOver()
	{
		gameIsOver = true;
		foreach (PowerupSpawn spawn in PowerupSpawns)
			spawn.CancelPowerupSpawn();
		StopCountdown();
		StopAllCoroutines();

		for (int i = 0; i < Players.Length; i++)
			Players[i].OnGameOver();

		// OrderByDescending is stable, so tied players keep their array order; each slot's tint
		// comes from the player's first material colour.
		var playersSortedByScore = Players.OrderByDescending(player => player.Score).ToList();
		string[] playersScores = playersSortedByScore.Select(player => player.Score.ToString()).ToArray();
		for (int i = 0; i < playersScores.Length; i++)
		{
			s_PlayerScores[i] = playersScores[i];
			c_PlayerScores[i] = playersSortedByScore[i].PlayerMaterials[0].color;
		}
		// Slots past the player count are tinted white so no colour is left over from an earlier
		// match.
		for (int i = playersScores.Length; i < PlayerInfo.MaxAllowedPlayers; i++)
			c_PlayerScores[i] = Color.white;

		PrepareCameraOrbiting();
	}

	void ResetGame()
	{
		// This runs under the full black overlay. Players return to their spawn points frozen, the
		// timer is re-armed with the same callback, and all camera fade and orbit state is
		// cleared.
		resettingGame = true;
		Time.timeScale = 1f;

		for (int i = 0; i < Players.Length; i++)
		{
			Players[i].Activate(true);
			Players[i].ResetPlayer();
			Players[i].AllowActions(false, false);
			Players[i].Comp_RigidBody.velocity = Vector3.zero;
			Players[i].Comp_RigidBody.angularVelocity = Vector3.zero;
			Players[i].Comp_Transform.position = SpawnPoints[i].position;
			Players[i].Comp_Transform.rotation = SpawnPoints[i].rotation;
			Players[i].UnJoint();
		}

		foreach (PowerupSpawn spawn in PowerupSpawns)
			spawn.ClearPowerup();

		timer.Reset(false, OnTimeOver);
		gameIsPaused = false;
		gameStarted = false;

		blackScreenColor = new Color(0f, 0f, 0f, 0f);
		Comp_BlackScreen_MeshRenderer.sharedMaterial.color = blackScreenColor;
		Comp_BlackScreen_MeshRenderer.enabled = false;
		cameraFadeIn = false;
		cameraFadeOut = false;
		cameraOrbiting = false;
		cameraOrbitIndex = 0;
		// These names match the string-started coroutines, which is the only way StopCoroutine by
		// name can reach them.
		StopCoroutine("StartCameraFadeIn");
		StopCoroutine("StartCameraFadeOut");
		mainCamera.transform.position = cameraInitialPosition;
		mainCamera.transform.rotation = cameraInitialRotation;
		SkyboxCamera.Activate(true);

		AudioListener.pause = false;

		Invoke("StartCountdown", 1f);
	}

	/// <summary>
	/// All three choices first fade the GUI to black, and the destination is acted on at full
	/// black. StopAllCoroutines also cancels pending camera fades and player respawns.
	/// </summary>
	void EndGameAction(EndGame selection)
	{
		switch (selection)
		{
			case EndGame.PlayAgain:
				StartGUIFadeIn(AfterFadeDestination.Game_PlayAgain);
				break;
			case EndGame.ChangeArena:
				StartGUIFadeIn(AfterFadeDestination.Menu_ArenaSelection);
				break;
			case EndGame.ChangePlayers:
				StartGUIFadeIn(AfterFadeDestination.Menu_PlayerSelection);
				break;
		}

		showSoundSlider = false;

		StartDoorOpening();
		StopAllCoroutines();
	}

	void PrepareCameraOrbiting()
	{
		// Only active players whose y is at least 0 are kept, highest score first, so the top
		// scorer is shown first. The first fade starts after 5 unscaled seconds, and with no
		// players there is no orbit.
		playersToOrbitAround = Players.Where(player => player.IsActive && player.Comp_Transform.position.y >= 0).OrderByDescending(player => player.Score).Select(player => player.Comp_Transform).ToList();

		if (playersToOrbitAround.Count > 0)
		{
			StartCoroutine("StartCameraFadeIn", 5f);
			Comp_BlackScreen_MeshRenderer.enabled = true;
		}
	}

	void CameraOrbiting()
	{
		if (cameraOrbiting)
		{
			// Each frame targets a point on a circle of cameraOrbitRadius around the player in x
			// and z, keeping the camera's current height. For example, angle π/2 and radius 4 give
			// an offset of (0, 4) in x/z. The angle grows by a fixed step per frame.
			cameraOrbitNextPosition = new Vector3(
				playersToOrbitAround[cameraOrbitIndex].position.x + (Mathf.Cos(cameraOrbitAngle) * cameraOrbitRadius),
				mainCamera.transform.position.y,
				playersToOrbitAround[cameraOrbitIndex].position.z + (Mathf.Sin(cameraOrbitAngle) * cameraOrbitRadius));

			mainCamera.transform.position = Vector3.Lerp(mainCamera.transform.position, cameraOrbitNextPosition, Time.unscaledDeltaTime * cameraOrbitSpeed);
			mainCamera.transform.LookAt(playersToOrbitAround[cameraOrbitIndex].position);

			cameraOrbitAngle += cameraOrbitAngleChange;
			if (cameraOrbitAngle >= (Mathf.PI * 2f))
				cameraOrbitAngle -= (Mathf.PI * 2f);
		}
	}

	void SpawnPlayers()
	{
		for (int i = 0; i < InterSceneOptions.NumberOfPlayers; i++)
		{
			// Every player comes from PlayerPrefab[0] and is frozen until StartGame; the spawn
			// point is chosen by player index.
			PlayerObjects[i] = (GameObject)Instantiate(PlayerPrefab[0], SpawnPoints[i].position, SpawnPoints[i].rotation);
			Players[i] = PlayerObjects[i].GetComponent<Player>();
			Players[i].CurrentGame = this;
			PlayerObjects[i].name = Players[i].PlayerInfo.Name;
			Players[i].AllowActions(false, false);
			InterSceneOptions.SetPlayerMaterials(Players[i]);
		}
	}

	public void BeginPlayerRespawn(Player player)
	{
		// The player is hidden now, and TimedPlayerRespawn brings it back after playerRespawnTime.
		player.Activate(false);
		StartCoroutine(TimedPlayerRespawn(player));
	}

	IEnumerator TimedPlayerRespawn(Player player)
	{
		// The effect plays 0.45 s before the player reappears; with a 3 s respawn time the effect
		// starts at 2.55 s and the player returns at 3 s. These waits use scaled time, so a pause
		// stretches them.
		yield return new WaitForSeconds(playerRespawnTime - 0.45f);
		int respawnPointIndex = Random.Range(0, RespawnPoints.Length);

		// gameIsOver is checked at both steps so nobody reappears after time runs out.
		if (!gameIsOver)
			RespawnEffects[respawnPointIndex].Play();

		yield return new WaitForSeconds(0.45f);

		if (!gameIsOver)
		{
			player.Activate(true);
			player.OnRespawn();
			player.Comp_RigidBody.velocity = Vector3.zero;
			player.Comp_Transform.position = RespawnPoints[respawnPointIndex].position;
			player.Comp_Transform.rotation = RespawnPoints[respawnPointIndex].rotation;
			player.AddPowerup(Powerup.SpawnProtection, 2.5f);
		}
	}

	void DoorAction()
	{
		if (openingDoor)
		{
			// Both panels ease toward 10 px beyond the screen edges, and the slide ends once each
			// is within 1 px of that target, because the lerp never quite reaches it.
			r_ScoreBoardBox.x = Mathf.Lerp(r_ScoreBoardBox.x, -r_ScoreBoardBox.width - 10f, DoorSpeed * Time.unscaledDeltaTime);
			r_OptionsBox.x = Mathf.Lerp(r_OptionsBox.x, Screen.width + 10f, DoorSpeed * Time.unscaledDeltaTime);

			if (r_ScoreBoardBox.x <= -r_ScoreBoardBox.width - 9f
				&& r_OptionsBox.x >= Screen.width + 9f)
			{
				openingDoor = false;
				showGameMenu = false;
			}
		}
	}

	void StartDoorOpening() { openingDoor = true; }

	void StartCountdown()
	{
		// The guard stops repeated Return presses or Invokes from restarting a countdown that is
		// already running; it also clears the menu by sliding the panels out.
		if (!countdown)
		{
			if (!gameIsPaused)
				Comp_AudioSource_Countdown.Play();
			countdown = true;
			StartDoorOpening();
		}
	}

	void StopCountdown()
	{
		// Stop Countdown
		countdownTime = 0f;
		countdown = false;
		s_CountdownValue = s_Countdown3;
	}

	void Countdown()
	{
		if (countdown)
		{
			// The debug flag jumps straight past 2.4 s, so the final branch starts play at once.
			if (DBNoCountdown)
				countdownTime = 3.5f;

			// A fresh countdown blanks the label so the "3" step below fires exactly once.
			if (countdownTime == 0)
				s_CountdownValue = string.Empty;
			countdownTime += Time.unscaledDeltaTime;

			// Each step is gated on the previous label, so each clip plays once: "3" from 0 s, "2"
			// from 0.7 s, "1" from 1.4 s and "GO!" from 2.1 s. Play starts or resumes at "GO!".
			if (s_CountdownValue == string.Empty && countdownTime < 0.7f)
			{
				Comp_AudioSource_Countdown.clip = CountdownClips[3];
				Comp_AudioSource_Countdown.Play();
				s_CountdownValue = s_Countdown3;
			}
			else if (s_CountdownValue == s_Countdown3 && (countdownTime >= 0.7f && countdownTime < 1.4f))
			{
				Comp_AudioSource_Countdown.clip = CountdownClips[2];
				Comp_AudioSource_Countdown.Play();
				s_CountdownValue = s_Countdown2;
			}
			else if (s_CountdownValue == s_Countdown2 && (countdownTime >= 1.4f && countdownTime < 2.1f))
			{
				Comp_AudioSource_Countdown.clip = CountdownClips[1];
				Comp_AudioSource_Countdown.Play();
				s_CountdownValue = s_Countdown1;
			}
			else if (s_CountdownValue == s_Countdown1 && (countdownTime >= 2.1f && countdownTime < 2.4f))
			{
				Comp_AudioSource_Countdown.clip = CountdownClips[0];
				Comp_AudioSource_Countdown.Play();
				s_CountdownValue = s_Countdown0;

				if (gameIsPaused)
					ResumeGame();
				else if (!gameStarted)
					StartGame();
			}
			else if (countdownTime >= 2.4f)
			{
				if (gameIsPaused)
					ResumeGame();
				else if (!gameStarted)
					StartGame();

				countdown = false;
				countdownTime = 0f;
				s_CountdownValue = s_Countdown3;
			}
		}
	}

	void ControlAudioSourceVolume()
	{
		// While stopped, the volume eases to just under the low level so it crosses it. During a
		// GUI fade-in it fades toward silence, and otherwise it climbs back to soundLevel.
		if ((gameIsPaused || gameIsOver) && !resettingGame && !countdown)
		{
			if (AudioListener.volume > soundLevelLow)
				AudioListener.volume = Mathf.Lerp(AudioListener.volume, soundLevelLow - 0.01f, 0.7f * Time.unscaledDeltaTime);
		}
		else
		{
			if (guiFadeIn)
				AudioListener.volume = Mathf.Lerp(AudioListener.volume, 0f, 3.5f * Time.unscaledDeltaTime);
			else if (AudioListener.volume < soundLevel)
				AudioListener.volume = Mathf.Lerp(AudioListener.volume, soundLevel, 2f * Time.unscaledDeltaTime);
		}
	}

	void InitializeGUIElements()
	{
		lastScreenWidth = Screen.width;
		lastScreenHeight = Screen.height;

		// Size ratios compare the screen with MenuGUI's standard resolution and are capped at
		// MaxResolutionRatio; uniformRatio is uncapped and drives widths and square buttons.
		float widthRatio = Mathf.Clamp(Screen.width / MenuGUI.StandardResolutionWidth, 0, MenuGUI.MaxResolutionRatio);
		float heightRatio = Mathf.Clamp(Screen.height / MenuGUI.StandardResolutionHeight, 0, MenuGUI.MaxResolutionRatio);
		float uniformRatio = Screen.width / MenuGUI.StandardResolutionWidth;

		float playerInfoBoxWidth = 100f * widthRatio;
		float playerInfoBoxHeight = 85f * heightRatio;
		float labelWidth = 100f * widthRatio;
		float labelHeight = 30f * heightRatio;

		// Each side panel is a sixth of the screen width plus 10 px, and 20 px taller than the
		// screen so its edges stay hidden.
		float optionsBoxWidth = Screen.width * 0.16667f + 10f;
		float optionsBoxHeight = Screen.height + 20f;
		float scoreBoardButtonWidth = 55f * uniformRatio;
		float buttonWidth = 102f * uniformRatio;
		float buttonHeight = 55f * heightRatio;
		float buttonX = 27f * uniformRatio;
		float pause_buttonHeight = 55f * heightRatio;
		float buttonSquareSide = 46f * uniformRatio;
		float buttonSpacer = 10f * uniformRatio;

		float countdownLabelX = Screen.width * 0.5f;
		float countdownLabelY = Screen.height * 0.4f;


		CountdownSkin.label.fontSize = (int)(300f * uniformRatio);

		PlayerInfoBoxSkin.box.fontSize = (int)(16f * heightRatio);
		PlayerInfoBoxSkin.label.fontSize = (int)(24f * heightRatio);
		OptionsBoxSkin.button.fontSize = (int)(16f * heightRatio);
		ScoreBoardBoxSkin.button.fontSize = (int)(30f * heightRatio);
		MenuKeyTipSkin.label.fontSize = (int)(13f * heightRatio);

		FullscreenButtonSkin.horizontalSlider.fixedHeight = (int)(24f * heightRatio);
		FullscreenButtonSkin.horizontalSliderThumb.fixedWidth = (int)(24f * widthRatio);
		FullscreenButtonSkin.horizontalSliderThumb.fixedHeight = FullscreenButtonSkin.horizontalSlider.fixedHeight;

		// The spacing splits the height left over after four boxes into three gaps. At 720 px
		// height with 85 px boxes that is 380 px, about 126.7 px each, putting slot 4 at y 211.7
		// when more than six players play.
		float usefulSpace = Screen.height - 4f * playerInfoBoxHeight;
		float spacing = usefulSpace / 3;
		r_PlayerInfoBoxes = new Rect[8] {
			new Rect(0f, 0f, playerInfoBoxWidth, playerInfoBoxHeight),
			new Rect(Screen.width - playerInfoBoxWidth, 0f, playerInfoBoxWidth, playerInfoBoxHeight),
			new Rect(0f, Screen.height - playerInfoBoxHeight, playerInfoBoxWidth, playerInfoBoxHeight),
			new Rect(Screen.width - playerInfoBoxWidth, Screen.height - playerInfoBoxHeight, playerInfoBoxWidth, playerInfoBoxHeight),
			InterSceneOptions.NumberOfPlayers > 6 ? new Rect(0f, playerInfoBoxHeight + spacing, playerInfoBoxWidth, playerInfoBoxHeight) : new Rect(0f, Screen.height * 0.5f - playerInfoBoxHeight * 0.5f, playerInfoBoxWidth, playerInfoBoxHeight),
			InterSceneOptions.NumberOfPlayers > 6 ? new Rect(Screen.width - playerInfoBoxWidth, playerInfoBoxHeight + spacing, playerInfoBoxWidth, playerInfoBoxHeight) : new Rect(Screen.width - playerInfoBoxWidth, Screen.height * 0.5f - playerInfoBoxHeight * 0.5f, playerInfoBoxWidth, playerInfoBoxHeight),
			new Rect(0f, Screen.height - 2f * playerInfoBoxHeight - spacing, playerInfoBoxWidth, playerInfoBoxHeight),
			new Rect(Screen.width - playerInfoBoxWidth, Screen.height - 2f * playerInfoBoxHeight - spacing, playerInfoBoxWidth, playerInfoBoxHeight)
		};

		r_TimerLabel = new Rect(Screen.width * 0.5f - labelWidth * 0.5f, 0f, labelWidth, labelHeight);
		r_MenuKeyLabel = new Rect(Screen.width * 0.75f - labelWidth * 0.5f, 0f, labelWidth, labelHeight);

		r_ScoreBoardBox = new Rect(-10f - optionsBoxWidth, -10f, optionsBoxWidth, optionsBoxHeight);
		r_OptionsBox = new Rect(Screen.width + 10f, -10f, optionsBoxWidth, optionsBoxHeight);

		for (int i = 0; i < s_PlayerScores.Length; i++)
		{
			s_PlayerScores[i] = string.Empty;
			// Score buttons alternate between columns at 15% and 45% of the panel width and step
			// down evenly from 12% to 88% of the panel height, centred on their size.
			r_PlayerScores[i] = new Rect(i % 2 == 0 ? r_ScoreBoardBox.width * 0.15f : r_ScoreBoardBox.width * 0.45f, optionsBoxHeight * 0.12f + 0.76f * optionsBoxHeight * i / (PlayerInfo.MaxAllowedPlayers - 1) - scoreBoardButtonWidth * 0.5f, scoreBoardButtonWidth, scoreBoardButtonWidth);
			c_PlayerScores[i] = Color.white;
		}

		r_Sound = new Rect(buttonX, 10f + Screen.height * 0.15f - buttonSquareSide * 0.5f, buttonSquareSide, buttonSquareSide);
		r_SoundSlider = new Rect(buttonX, 10f + Screen.height * 0.3f - buttonHeight * 0.5f, buttonWidth, buttonHeight);
		r_Fullscreen = new Rect(buttonX + buttonSpacer + buttonSquareSide, 10f + Screen.height * 0.15f - buttonSquareSide * 0.5f, buttonSquareSide, buttonSquareSide);

		r_PlayAgainButton = new Rect(buttonX, 10f + Screen.height * (0.39f) - buttonHeight * 0.5f, buttonWidth, buttonHeight);
		r_ChangeArenaButton = new Rect(buttonX, 10f + Screen.height * (0.615f) - buttonHeight * 0.5f, buttonWidth, buttonHeight);
		r_ChangePlayersButton = new Rect(buttonX, 10f + Screen.height * (0.84f) - buttonHeight * 0.5f, buttonWidth, buttonHeight);

		r_Pause_ResumeGameButton = new Rect(buttonX, 10f + Screen.height * (0.39f) - pause_buttonHeight * 0.5f, buttonWidth, pause_buttonHeight);
		r_Pause_PlayAgainButton = new Rect(buttonX, 10f + Screen.height * (0.54f) - pause_buttonHeight * 0.5f, buttonWidth, pause_buttonHeight);
		r_Pause_ChangeArenaButton = new Rect(buttonX, 10f + Screen.height * (0.69f) - pause_buttonHeight * 0.5f, buttonWidth, pause_buttonHeight);
		r_Pause_ChangePlayersButton = new Rect(buttonX, 10f + Screen.height * (0.84f) - pause_buttonHeight * 0.5f, buttonWidth, pause_buttonHeight);

		r_CountdownLabel = RectBuilder.Get(countdownLabelX, countdownLabelY, Screen.width, Screen.height, RectBuilder.Alignment.MiddleCenter);

		targetScoreBoardBoxX = -5f;
		// At rest both panels sit 5 px past the screen edges, so their outer borders stay hidden.
		targetOptionsBoxX = Screen.width - optionsBoxWidth + 5f;

		r_BlackScreen = new Rect(-10f, -10f, Screen.width + 20f, Screen.height + 20f);
	}

	void InitializeBlackScreen()
	{
		// The scene starts with a fully black overlay that fades out through GUIFading.
		blackScreenOn = true;
		guiFadeOut = true;
		storedGUIColor = Color.black;
	}

	void InitializeComponentsAndObjects()
	{
		PlayerObjects = new GameObject[InterSceneOptions.NumberOfPlayers];
		Players = new Player[InterSceneOptions.NumberOfPlayers];

		// The main camera must have a MeshRenderer child; its alpha starts at 0.
		Comp_BlackScreen_MeshRenderer = Camera.main.GetComponentInChildren<MeshRenderer>();
		Comp_BlackScreen_MeshRenderer.sharedMaterial.color = blackScreenColor;
		
		mainCamera = Camera.main;
		cameraInitialPosition = mainCamera.transform.position;
		cameraInitialRotation = mainCamera.transform.rotation;

		GameObject go_Timer = (GameObject)Instantiate(TimerPrefab);
		timer = go_Timer.GetComponent<Timer>();
		// OnTimeOver is the callback the timer invokes when the game time runs out.
		timer.Initialize(InterSceneOptions.GameTime, false, OnTimeOver);

		playerRespawnTime = InterSceneOptions.PlayerRespawnTime;
		SoundLevel = InterSceneOptions.SoundLevel;

		SkyboxCamera.Activate(true);
	}

	enum EndGame { PlayAgain = 0, ChangeArena = 1, ChangePlayers = 2 }
}
