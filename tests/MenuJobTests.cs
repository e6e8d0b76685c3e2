/*
 * Exercises the menu scene through xUnit tests that start it with Play.Menu or
 * Play.ToPlayerSelection, then click drawn controls by text or skin, press keys and run game time.
 * They assert on the last frame's drawn controls, the camera and cubes, AudioListener, Screen,
 * InterSceneOptions and PlayerPrefs. Play.Click aims at a control's centre and runs one frame, and
 * Play.Press runs two, so each effect can be checked right after. Settings that must reach the
 * arena are checked on InterSceneOptions and on the loaded Game.
 */
using System.Linq;
using Tools;
using UnityEngine;
using Xunit;

public class MenuJobTests
{
	[Fact]
	public void Start_OpensBlackAndFadesIntoMainMenu()
	{
		// Starts scene 0 directly, bypassing Play.Menu, so the very first frame can be seen fully
		// black.
		Scenes.Register();
		InterSceneOptions.TargetMenu = MenuGUI.Menu.Main;
		Engine.Start(0);
		Engine.Frame();
		Assert.Contains(Engine.Drawn, c => c.Text == "BlackScreen" && c.Color.a >= 0.99f);
		Transform skybox = Object.FindObjectOfType<MenuGUI>().SkyboxCamera.transform;
		Quaternion before = skybox.rotation;
		Engine.Run(2.5f);
		Assert.DoesNotContain(Engine.Drawn, c => c.Text == "BlackScreen" && c.Color.a > 0f);
		// After 2.5 s the fade has cleared, the title label with its version text is drawn, the
		// three main buttons are enabled, and the skybox has turned.
		Assert.Contains(Engine.Drawn, c => c.Kind == "Label" && c.Text.StartsWith("SpaceCube Arena") && c.Text.Contains("v. 0.5"));
		foreach (string button in new[] { "PLAY", "HOW TO PLAY", "TEST KEYS" })
			Assert.True(Play.Find(button).Enabled);
		Assert.NotEqual(before.eulerAngles, skybox.rotation.eulerAngles);
	}

	[Fact]
	public void HowToPlay_SlidesInAndPagesWrappingBothWays()
	{
		Play.Menu();
		Play.Click("HOW TO PLAY");
		Engine.Run(1f);
		// The first box drawn is the help panel, and after 1 s its right edge must be on screen.
		Rect box = Engine.Drawn.First(c => c.Kind == "Box").Rect;
		Assert.True(box.xMax <= Screen.width);
		Assert.Contains("HowTo0", Play.Texts());
		Assert.Contains(Play.Texts(), t => t.StartsWith("When you don't press your key"));
		DrawnControl left = Play.Skinned("Sub")[0], right = Play.Skinned("Add")[0];
		// Sub from page 0 wraps to page 6, and two Adds then go 6 to 0 to 1, so paging wraps both
		// ways.
		Play.Click(left);
		Assert.Contains("HowTo6", Play.Texts());
		Assert.Contains(Play.Texts(), t => t.StartsWith("Every destroyed enemy is worth 1 point"));
		Play.Click(right);
		Play.Click(right);
		Assert.Contains("HowTo1", Play.Texts());
		// A second click on HOW TO PLAY closes the panel.
		Play.Click("HOW TO PLAY");
		Engine.Run(1.5f);
		Assert.DoesNotContain("HowTo1", Play.Texts());
	}

	[Fact]
	public void TestKeys_ListsHeldKeysAndClosesOnEscape()
	{
		Play.Menu();
		Play.Click("TEST KEYS");
		Engine.KeyDown(KeyCode.A);
		Engine.Frame();
		Engine.KeyDown(KeyCode.S);
		Engine.Frame();
		// Held keys are drawn as each name followed by a colon, so A and S held together give
		// "A:S:". Releasing A leaves "S:".
		Assert.Contains("A:S:", Play.Texts());
		Engine.KeyUp(KeyCode.A);
		Engine.Frame();
		Assert.Contains("S:", Play.Texts());
		Assert.DoesNotContain("A:S:", Play.Texts());
		// Escape closes the window, so its help text starting "CubeArena allows up to 8 players"
		// is no longer drawn.
		Play.Press(KeyCode.Escape);
		Assert.DoesNotContain(Play.Texts(), t => t.StartsWith("CubeArena allows up to 8 players"));
	}

	[Fact]
	public void Credits_TooltipOnHoverPanelSlidesInAndHides()
	{
		Play.Menu();
		DrawnControl arrow = Play.Skinned("Down")[0];
		// The click lands 5 px above the arrow's bottom edge instead of at its centre.
		Engine.Click(arrow.Rect.x + arrow.Rect.width * 0.5f, arrow.Rect.yMax - 5f);
		Engine.Run(1f);
		Assert.Contains("CREDITS", Play.Texts());
		DrawnControl credits = Engine.Drawn.First(c => c.Text.StartsWith("Game by"));
		// Once slid in, the credits text must sit between y 0 and 70.
		Assert.True(credits.Rect.y > 0f && credits.Rect.y < 70f);
		// Return hides the credits again within 1.5 s.
		Play.Click(Play.Skinned("Return")[0]);
		Engine.Run(1.5f);
		Assert.DoesNotContain(Play.Texts(), t => t.StartsWith("Game by"));
	}

	[Fact]
	public void Sound_SliderSetsVolumeAndSkinShowsOffAtZero()
	{
		Play.Menu();
		Play.Click(Play.Skinned("Sound")[0]);
		DrawnControl slider = Engine.Drawn.First(c => c.Kind == "Slider");
		// A click at 75% of the slider's width gives volume 0.75 to 2 decimals, and a click at its
		// left edge gives 0.
		Engine.Click(slider.Rect.x + slider.Rect.width * 0.75f, slider.Rect.y + 2f);
		Engine.Frame();
		Assert.Equal(0.75f, AudioListener.volume, 2);
		Engine.Click(slider.Rect.x, slider.Rect.y + 2f);
		Engine.Frame();
		Assert.Equal(0f, AudioListener.volume);
		// At zero volume, the button is drawn with the SoundOff skin in place of Sound.
		Assert.Single(Play.Skinned("SoundOff"));

		// StartGame resets InterSceneOptions.SoundLevel to 1 through Play.Menu. The pause-menu
		// slider must then set it, and the volume, to 0 as well.
		Play.StartGame();
		Play.Press(KeyCode.Return);
		Engine.Run(3f);
		Play.Click(Play.Skinned("Sound")[0]);
		slider = Engine.Drawn.First(c => c.Kind == "Slider");
		Engine.Click(slider.Rect.x, slider.Rect.y + 2f);
		Engine.Frame();
		Assert.Equal(0f, AudioListener.volume);
		Assert.Single(Play.Skinned("SoundOff"));
		Assert.Equal(0f, InterSceneOptions.SoundLevel);
	}

	[Fact]
	public void Fullscreen_TogglesAndLaysOutAgainInMenuAndGame()
	{
		Play.Menu();
		Play.Click(Play.Skinned("Fullscreen")[0]);
		Assert.True(Screen.fullScreen);
		// Fullscreen switches to a 2560-wide screen with the PLAY button 232.5 wide. Toggling back
		// gives an 800x450 window.
		Assert.Equal(2560, Screen.width);
		Assert.Equal(232.5f, Play.Find("PLAY").Rect.width, 1);
		Play.Click(Play.Skinned("Fullscreen")[0]);
		Assert.False(Screen.fullScreen);
		Assert.Equal(450, Screen.height);
		// At 1600x900, PLAY is again 232.5 wide after one frame, matching its width at 2560.
		Screen.SetResolution(1600, 900, false);
		Engine.Frame();
		Assert.Equal(232.5f, Play.Find("PLAY").Rect.width, 1);

		Play.StartGame();
		Play.Press(KeyCode.Return);
		Engine.Run(1.5f);
		// The toggle also works from the pause menu.
		Play.Click(Play.Skinned("Fullscreen")[0]);
		Assert.True(Screen.fullScreen);
		Engine.Run(1.5f);
		Play.Click(Play.Skinned("Fullscreen")[0]);
		Assert.False(Screen.fullScreen);
		Assert.Equal(800, Screen.width);
		// Back at 800 wide, the clock label is centred: 800 * 0.5 - 50 = 350.
		Assert.Equal(Screen.width * 0.5f - 50f, Engine.Drawn.First(c => c.Skin == "PlayerInfoBox" && c.Kind == "Label").Rect.x, 1);
	}

	[Fact]
	public void ArenaSelection_CameraMovesToChosenArenaArrowsWrapBackAndGo()
	{
		Play.Menu();
		Play.Click("PLAY");
		Engine.Run(2.5f);
		Transform cam = Camera.main.transform;
		// A camera z between -1.5 and -1.39 marks arena 1 and z between 1.39 and 1.5 marks arena
		// 2. Add from 2 and Sub from 1 both wrap around.
		Assert.InRange(cam.position.z, -1.5f, -1.39f);
		Play.Click(Play.Skinned("Add")[0]);
		Engine.Run(1.5f);
		Assert.InRange(cam.position.z, 1.39f, 1.5f);
		Play.Click(Play.Skinned("Add")[0]);
		Engine.Run(1.5f);
		Assert.InRange(cam.position.z, -1.5f, -1.39f);
		Play.Click(Play.Skinned("Sub")[0]);
		Engine.Run(1.5f);
		Assert.InRange(cam.position.z, 1.39f, 1.5f);
		// BACK returns to the main menu, and GO moves on to player selection.
		Play.Click("BACK");
		Engine.Run(2.5f);
		Assert.NotNull(Play.Find("PLAY"));
		Play.Click("PLAY");
		Engine.Run(2.5f);
		Play.Click("GO");
		Engine.Run(2.5f);
		Assert.NotNull(Play.Find("PLAY!"));
	}

	[Fact]
	public void PlayerCount_WithinTwoAndArenaLimitCubesMoveAndCountIsCut()
	{
		Play.ToPlayerSelection();
		// The count starts at the two-player minimum, so -1 Player is disabled.
		Assert.False(Play.Find("-1 Player").Enabled);
		// Six clicks go from 2 to 8 players and then +1 is disabled. Each player has two Keys
		// buttons (key, colour), so 16 buttons / 2 = 8.
		for (int i = 0; i < 6; i++) Play.Click("+1 Player");
		Assert.False(Play.Find("+1 Player").Enabled);
		Assert.Equal(8, Play.Skinned("Keys").Length / 2);
		Engine.Run(2f);
		// After 2 s, the eighth cube must be within 0.05 of its target local position.
		PlayerPresentation[] cubes = Play.Field<PlayerPresentation[]>(Object.FindObjectOfType<MenuGUI>(), "playerPresentations");
		Assert.Equal(new Vector3(-0.335f, 0.53f, 1.3f), cubes[7].TargetPosition);
		Assert.True(Vector3.Distance(cubes[7].transform.localPosition, cubes[7].TargetPosition) < 0.05f);
		Play.Click("-1 Player");
		Assert.Equal(7, Play.Skinned("Keys").Length / 2);
		Play.Click("BACK");
		Engine.Run(2.5f);
		// Choosing the second arena cuts 7 players down to 4 and disables +1 Player.
		Play.Click(Play.Skinned("Add")[0]);
		Play.Click("GO");
		Engine.Run(2.5f);
		Assert.Equal(4, Play.Skinned("Keys").Length / 2);
		Assert.False(Play.Find("+1 Player").Enabled);
	}
	[Fact]
	public void Keys_CapturedTakenFromOthersBannedIgnoredCancelledAndSaved()
	{
		Play.ToPlayerSelection();
		// Keys[0] is P1's key button, and clicking it enters capture mode.
		Play.Click(Play.Skinned("Keys")[0]);
		Assert.Contains("PRESS KEY", Play.Texts());
		// Neither a click at (5, 5) nor Tab ends capture, so Tab is not accepted as a key.
		Engine.Click(5f, 5f);
		Engine.Frame();
		Play.Press(KeyCode.Tab);
		Assert.Contains("PRESS KEY", Play.Texts());
		// S was P2's default, so P1 takes it and P2's button (Keys[2]) shows a red None.
		Play.Press(KeyCode.S);
		Assert.DoesNotContain("PRESS KEY", Play.Texts());
		Assert.Equal("S", Play.Skinned("Keys")[0].Text);
		Assert.Equal("<color=red>None</color>", Play.Skinned("Keys")[2].Text);
		// With a key missing, PLAY! is disabled, and clicking it shows a message instead of
		// loading the game.
		Assert.False(Play.Find("PLAY!").Enabled);
		Play.Click("PLAY!");
		Assert.Contains("All players must have their keys mapped", Play.Texts());
		Assert.Null(Object.FindObjectOfType<Game>());
		Play.Click(Play.Skinned("Keys")[2]);
		// Escape cancels capture and leaves the key unset.
		Play.Press(KeyCode.Escape);
		Assert.Equal("<color=red>None</color>", Play.Skinned("Keys")[2].Text);
		Play.Click(Play.Skinned("Keys")[2]);
		Play.Press(KeyCode.K);
		Assert.True(Play.Find("PLAY!").Enabled);
		// Keys are saved as the KeyCode's integer value, written as a string, under Key_P plus the
		// player index.
		Assert.Equal(((int)KeyCode.S).ToString(), PlayerPrefs.GetString("Key_P0"));
		Assert.Equal(((int)KeyCode.K).ToString(), PlayerPrefs.GetString("Key_P1"));
	}

	[Fact]
	public void Colours_NextFreeColourOnCubeAndIndicatorAndSaved()
	{
		Play.ToPlayerSelection();
		MenuGUI gui = Object.FindObjectOfType<MenuGUI>();
		// The menu cubes are children of the main camera, named Player plus the index.
		GameObject cube = GameObject.FindGameObjectWithTag("MainCamera").transform.FindChild("Player0").gameObject;
		Assert.Same(gui.PlayerStandardMaterials[0], cube.GetComponent<MeshRenderer>().sharedMaterial);
		// P1's colour button skips colour 1, which P2 holds, and picks 2. That choice is saved as
		// Color_P0 and applied to the cube, the direction indicator and the button tint.
		Play.Click(Play.Skinned("Keys")[1]);
		Assert.Equal(2, PlayerPrefs.GetInt("Color_P0"));
		Assert.Same(gui.PlayerStandardMaterials[2], cube.GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Same(gui.DirectionIndicatorMaterials[2], cube.transform.FindChild("DirectionIndicator").GetComponent<MeshRenderer>().sharedMaterial);
		Assert.Equal(gui.PlayerStandardMaterials[2].color, Play.Skinned("Keys")[1].Color);
	}

	[Fact]
	public void AdvancedOptions_SlideDownStepWithinBoundsAndSave()
	{
		Play.ToPlayerSelection();
		Play.Click(Play.Skinned("AdvancedOptionsButton")[0]);
		Engine.Run(1f);
		// After 1 s, the advanced options box has slid down to a y between -6 and -5.
		Assert.InRange(Engine.Drawn.First(c => c.Kind == "Box").Rect.y, -6f, -5f);
		DrawnControl gameAdd = Play.Skinned("Add")[0], respawnAdd = Play.Skinned("Add")[1];
		DrawnControl gameSub = Play.Skinned("Sub")[0], respawnSub = Play.Skinned("Sub")[1];
		// Game time steps by 15 s from 60. Four more Adds from 1:15 would give 2:15, so 2:00 is
		// the cap. Eight Subs from 2:00 would give 0:00, so 0:15 is the floor.
		Play.Click(gameAdd);
		Assert.Contains("1:15", Play.Texts());
		for (int i = 0; i < 4; i++) Play.Click(gameAdd);
		Assert.Contains("2:00", Play.Texts());
		for (int i = 0; i < 8; i++) Play.Click(gameSub);
		Assert.Contains("0:15", Play.Texts());
		// Respawn time steps by 1 from 1 and is clamped to the range 0 to 10 (3 - 4 would be -1,
		// and 3 + 11 would be 14).
		Play.Click(respawnAdd);
		Play.Click(respawnAdd);
		Assert.Contains("3 sec.", Play.Texts());
		for (int i = 0; i < 4; i++) Play.Click(respawnSub);
		Assert.Contains("0 sec.", Play.Texts());
		for (int i = 0; i < 11; i++) Play.Click(respawnAdd);
		Assert.Contains("10 sec.", Play.Texts());
		// The clamped values are the ones written to PlayerPrefs.
		Assert.Equal(15, PlayerPrefs.GetInt("GameTime"));
		Assert.Equal(10, PlayerPrefs.GetInt("RespawnTime"));
	}

	[Fact]
	public void Play_HandsSettingsToTheGameAndLoadsThatArena()
	{
		Play.ToPlayerSelection();
		Material[] colours = Object.FindObjectOfType<MenuGUI>().PlayerStandardMaterials;
		Play.Click("+1 Player");
		// Keys[4] is the key button of the third player, who has just been added.
		Play.Click(Play.Skinned("Keys")[4]);
		Play.Press(KeyCode.J);
		Play.Click(Play.Skinned("AdvancedOptionsButton")[0]);
		Engine.Run(1f);
		// Sub lowers game time from 60 to 45, and Add raises respawn time from 1 to 2.
		Play.Click(Play.Skinned("Sub")[0]);
		Play.Click(Play.Skinned("Add")[1]);
		Play.Click(Play.Skinned("Return")[0]);
		Engine.Run(1f);
		Play.Click("PLAY!");
		Engine.Run(2f);
		Game game = Object.FindObjectOfType<Game>();
		// Loading the arena removes the menu and hands over player count, times, keys and
		// materials. NumOfPlayers is saved too.
		Assert.Null(Object.FindObjectOfType<MenuGUI>());
		Assert.Equal(3, game.Players.Length);
		Assert.Equal(45f, InterSceneOptions.GameTime);
		Assert.Equal(2f, InterSceneOptions.PlayerRespawnTime);
		Assert.Equal(KeyCode.J, game.Players[2].PlayerInfo.MoveKey);
		Assert.Same(colours[2], game.Players[2].Comp_MeshRenderer.sharedMaterial);
		Assert.Contains("0:45", Play.Texts());
		Assert.Equal(3, PlayerPrefs.GetInt("NumOfPlayers"));
	}

	[Fact]
	public void SavedSettings_ComeBackWhenTheMenuStartsAgain()
	{
		// Settings written after Engine.Start but before the first frame must be read as the menu
		// starts.
		Play.ToPlayerSelection(() =>
		{
			PlayerPrefs.SetString("Key_P0", ((int)KeyCode.K).ToString());
			PlayerPrefs.SetString("Key_P2", ((int)KeyCode.K).ToString());
			PlayerPrefs.SetString("Key_P1", ((int)KeyCode.L).ToString());
			PlayerPrefs.SetInt("Color_P0", 5);
			PlayerPrefs.SetInt("NumOfPlayers", 3);
			PlayerPrefs.SetInt("GameTime", 90);
			PlayerPrefs.SetInt("RespawnTime", 4);
		});
		DrawnControl[] buttons = Play.Skinned("Keys");
		// P1 and P3 were both saved as K. P1 keeps K and P3 shows None, so the lower index wins a
		// duplicate.
		Assert.Equal(new[] { "K", "L", "<color=red>None</color>" }, new[] { buttons[0].Text, buttons[2].Text, buttons[4].Text });
		Assert.Equal(Object.FindObjectOfType<MenuGUI>().PlayerStandardMaterials[5].color, buttons[1].Color);
		// Saved GameTime 90 shows as 1:30, and RespawnTime 4 as 4 sec.
		Assert.Contains("1:30", Play.Texts());
		Assert.Contains("4 sec.", Play.Texts());
	}

	[Fact]
	public void MenuButton_PlaysItsEffectAtItsPlaceAfterADelay()
	{
		Play.Menu();
		// Clicking at (87, 256) must produce no effect within 0.3 s. By 0.5 s, one must be playing
		// at (-4, -0.4, 5).
		Engine.Click(87f, 256f);
		Engine.Run(0.3f);
		Assert.Null(Object.FindObjectOfType<EffectHandler>());
		Engine.Run(0.2f);
		EffectHandler effect = Object.FindObjectOfType<EffectHandler>();
		Assert.Equal(new Vector3(-4f, -0.4f, 5f), effect.transform.position);
		Assert.True(effect.GetComponentInChildren<ParticleSystem>().isPlaying);
	}
}
