/*
 * Exercises the arena scene through xUnit tests that reach a running round with the Play helpers,
 * then move players, hold keys or run seconds of game time and assert on positions, joints,
 * scores, sounds and controls. Engine.Drawn is read as the controls drawn in the last frame.
 * Engine.Played is read as the clip names played so far, so tests clear it before the part they
 * check. P1 and P2 carry the default keys A and S that Play.Menu sets, and index i of game.Players
 * is player i+1.
 */
using System.Linq;
using Tools;
using UnityEngine;
using Xunit;

public class ArenaJobTests
{
	static Player P(Game game, int i) { return game.Players[i]; }

	/// <summary>
	/// Returns the text of the first Countdown-skinned control drawn in the last frame, or null
	/// while no countdown is on screen. The countdown checks poll it frame by frame.
	/// </summary>
	static string Countdown() { DrawnControl c = Engine.Drawn.FirstOrDefault(d => d.Skin == "Countdown"); return c == null ? null : c.Text; }

	[Fact]
	public void Start_SpawnsPlayersFadesInCountsDownThenActs()
	{
		Play.ToPlayerSelection();
		// Read while the menu is still loaded, so the test can later require that P2 wears the
		// very same material object the menu held as colour 1.
		Material[] colours = Object.FindObjectOfType<MenuGUI>().PlayerStandardMaterials;
		Play.Click("PLAY!");
		while (Object.FindObjectOfType<Game>() == null) Engine.Frame();
		// One frame after the Game appears, the fade-in must still be more than half opaque.
		Engine.Frame();
		Game game = Object.FindObjectOfType<Game>();
		Assert.Contains(Engine.Drawn, c => c.Text == "BlackScreen" && c.Color.a > 0.5f);
		Assert.Equal(new[] { "P1", "P2" }, game.PlayerObjects.Select(p => p.name));
		Assert.Equal(game.SpawnPoints[1].position, P(game, 1).Comp_Transform.position);
		Assert.Same(colours[1], P(game, 1).Comp_MeshRenderer.sharedMaterial);
		Assert.Equal(KeyCode.S, P(game, 1).PlayerInfo.MoveKey);
		// Cleared so that only sounds from the countdown onward are compared.
		Engine.Played.Clear();
		string[] seen = new string[4];
		int steps = 0;
		// Records a label only when it differs from the last one recorded, so a label shown for
		// many frames counts once. The loop stops at four distinct labels or after 250 frames.
		for (int i = 0; i < 250 && steps < 4; i++)
		{
			Engine.Frame();
			string label = Countdown();
			if (label != null && (steps == 0 || seen[steps - 1] != label)) seen[steps++] = label;
		}
		Assert.Equal(new[] { "3", "2", "1", "GO!" }, seen);
		// AudioSources played without a clip are logged as "(no clip)", so those entries are
		// filtered out before the comparison.
		Assert.Equal(new[] { "Three", "Two", "One", "Go" }, Engine.Played.Where(n => n != "(no clip)"));
		Assert.DoesNotContain(Engine.Drawn, c => c.Text == "BlackScreen" && c.Color.a > 0f);
		Vector3 start = P(game, 0).Comp_Transform.position;
		Engine.KeyDown(KeyCode.A);
		// Holding A for half a second must carry P1 more than 0.2 units away.
		Engine.Run(0.5f);
		Assert.True(Vector3.Distance(start, P(game, 0).Comp_Transform.position) > 0.2f);
		Engine.Run(1f);
		Assert.Contains("0:59", Play.Texts());
		// With no power-up 1.5 s after GO and one 3.6 s later, the first spawn falls between about
		// 1.5 and 5.1 s into the round.
		Assert.Null(GameObject.FindGameObjectWithTag("Powerup"));
		Engine.Run(3.6f);
		Assert.NotNull(GameObject.FindGameObjectWithTag("Powerup"));

		Play.StartGame();
		// Loads scene 1 again directly. After one frame, a Return press during the opening
		// countdown must leave it still showing 3.
		Engine.Start(1);
		Engine.Frame();
		Play.Press(KeyCode.Return);
		Assert.Equal("3", Countdown());
	}

	[Fact]
	public void Control_SpinsReversingAtEachPressAndDrivesWhileHeld()
	{
		Game game = Play.StartGame();
		Rigidbody body = P(game, 0).Comp_RigidBody;
		float spin = body.angularVelocity.y;
		// StartGame returns with P1 idle, and an idle player must already be spinning about Y
		// faster than 1.
		Assert.True(System.Math.Abs(spin) > 1f);
		Engine.KeyDown(KeyCode.A);
		Engine.Run(0.5f);
		// While A is held, the spin stops, the body moves forward along its facing, and the floor
		// hinge is gone.
		Assert.Equal(0f, body.angularVelocity.y);
		Assert.True(Vector3.Dot(body.velocity, P(game, 0).Comp_Transform.forward) > 1f);
		Assert.Null(P(game, 0).hingeJoint);
		Engine.KeyUp(KeyCode.A);
		Engine.Run(0.3f);
		// The product of the new spin and the old one is negative only if the sign flipped, for
		// example 2 * -2 = -4. So releasing the key reverses the spin direction.
		Assert.True(body.angularVelocity.y * spin < 0f);
	}

	[Fact]
	public void FloorJoint_HingedAtRestUnjointedByMoveOrCollisionArenaCircles()
	{
		Game game = Play.StartGame();
		Rigidbody arena = GameObject.FindGameObjectWithTag("Arena").rigidbody;
		// At rest, P1 is hinged to the arena's rigidbody.
		Assert.Same(arena, P(game, 0).hingeJoint.connectedBody);
		Play.Press(KeyCode.A);
		Assert.Null(P(game, 0).hingeJoint);
		Engine.Run(5f);
		// After 5 s idle, the hinge must be back on the arena.
		Assert.Same(arena, P(game, 0).hingeJoint.connectedBody);
		// Half a unit apart the cubes touch, and that contact in the next frame must remove P1's
		// hinge as well.
		P(game, 1).Comp_Transform.position = P(game, 0).Comp_Transform.position + new Vector3(0.5f, 0f, 0f);
		Engine.Frame();
		Assert.Null(P(game, 0).hingeJoint);
		Vector3 a = arena.transform.position;
		Engine.Run(2f);
		Vector3 b = arena.transform.position;
		// The arena moves more than 0.05 in 2 s, yet it stays within 2 units of the origin at
		// height 0, so it circles in the horizontal plane.
		Assert.True(Vector3.Distance(a, b) > 0.05f);
		Assert.True(b.magnitude <= 2f && System.Math.Abs(b.y) < 1e-4f);
	}

	/// <summary>P1 stands behind P2, faces it and drives into it.</summary>
	static void DriveInto(Game game)
	{
		// P1 at x -1 facing +x (yaw 90) and P2 at x 2 put P2 three units straight ahead.
		P(game, 0).Comp_Transform.position = new Vector3(-1f, 0.99f, 0f);
		P(game, 1).Comp_Transform.position = new Vector3(2f, 0.99f, 0f);
		P(game, 0).Comp_Transform.rotation = Quaternion.Euler(0f, 90f, 0f);
		Engine.KeyDown(KeyCode.A);
		// P1 drives for 0.9 s, then releases and runs one more frame, so the hit has been handled
		// before the caller asserts.
		Engine.Run(0.9f);
		Engine.KeyUp(KeyCode.A);
		Engine.Frame();
	}

	[Fact]
	public void Hit_PushesByStoredSpeedPlaysPunchAndEffectUnlessProtected()
	{
		Game game = Play.StartGame();
		// Protection lasts 2.5 s, so the first drive must leave P2's x speed at zero. The 3 s run
		// afterwards lets the protection lapse.
		P(game, 1).AddPowerup(Powerup.SpawnProtection, 2.5f);
		DriveInto(game);
		Assert.Equal(0f, P(game, 1).Comp_RigidBody.velocity.x);
		Engine.Run(3f);

		Engine.Played.Clear();
		DriveInto(game);
		// Unprotected, P2 must be thrown forward faster than 2 and also upward.
		Assert.True(P(game, 1).Comp_RigidBody.velocity.x > 2f);
		Assert.True(P(game, 1).Comp_RigidBody.velocity.y > 0f);
		Assert.Contains(Engine.Played, n => n.StartsWith("Punch"));
		Assert.NotNull(Object.FindObjectOfType<EffectHandler>());
		// Dropping P2 below the arena right after the hit scores 1 for P1, so the fall is credited
		// to the hitter.
		P(game, 1).Comp_Transform.position = new Vector3(30f, -25f, 0f);
		Engine.Run(0.2f);
		Assert.Equal(1, P(game, 0).Score);
	}

	[Fact]
	public void DeathAndScore_SelfFallLosesTwoRespawnsProtected()
	{
		Game game = Play.StartGame();
		Player player = P(game, 1);
		// Dropped far below the arena with no recent hit, so this counts as a self-fall.
		player.Comp_Transform.position = new Vector3(30f, -25f, 0f);
		Engine.Run(0.1f);
		// Still active at 0.1 s with the respawn trails shown, but inactive by 0.14 s, so death
		// comes between the two. It costs 2 points and leaves an effect.
		Assert.True(player.IsActive);
		Assert.True(player.Comp_RespawnTrails.activeSelf);
		Engine.Run(0.04f);
		Assert.False(player.IsActive);
		Assert.Equal(-2, player.Score);
		Assert.NotNull(Object.FindObjectOfType<EffectHandler>());
		Engine.Run(1f);
		// Within one more second, the player is back, spawn protected, within 0.5 of a respawn
		// point, and some respawn effect is playing.
		Assert.True(player.IsActive);
		Assert.True(player.IsSpawnProtected);
		Assert.Contains(game.RespawnPoints, r => Vector3.Distance(r.position, player.Comp_Transform.position) < 0.5f);
		Assert.Contains(game.RespawnEffects, e => e.GetComponentInChildren<ParticleSystem>().isPlaying);
		SpriteRenderer marker = player.Comp_SpawnProtectionMarker.GetComponent<SpriteRenderer>();
		Engine.Run(0.5f);
		// Half a second into the protection, the marker shows with alpha above 0.2. Both
		// protection and marker must be gone 2.1 s later.
		Assert.True(marker.enabled && marker.color.a > 0.2f);
		Engine.Run(2.1f);
		Assert.False(player.IsSpawnProtected);
		Assert.False(marker.enabled);
	}

	[Fact]
	public void PlayerBoxes_ShowNameScoreAndKeyInTheirColour()
	{
		Game game = Play.StartGame();
		DrawnControl[] boxes = Engine.Drawn.Where(c => c.Kind == "Box" && c.Skin == "PlayerInfoBox").ToArray();
		// Each box shows the name in rich-text colour (RGBA hex), then the score, then the key
		// letter.
		Assert.Equal("<color=#ff0000ff>Player 1</color>\nScore: 0\nKey: A", boxes[0].Text);
		Assert.Equal("<color=#0066ffff>Player 2</color>\nScore: 0\nKey: S", boxes[1].Text);
		// On the 800-wide window, the second box runs from x 700 to 800, so it ends at the right
		// edge.
		Assert.Equal(new Rect(700f, 0f, 100f, 85f), boxes[1].Rect);
	}

	[Fact]
	public void Timer_CountsDownFromGameTimeAndEndsTheGameAtZero()
	{
		// StartGame(15) saves GameTime 15, and the round clock starts from that value.
		Game game = Play.StartGame(15);
		Assert.Contains("0:15", Play.Texts());
		Engine.Run(1f);
		Assert.Contains("0:14", Play.Texts());
		// 1 + 14.1 s passes the 15 s round, so the clock must read 0:00. The game-over menu must
		// offer Play Again! within 2 s more.
		Engine.Run(14.1f);
		Assert.Contains("0:00", Play.Texts());
		Engine.Run(2f);
		Assert.NotNull(Play.Find("Play Again!"));
	}

	[Fact]
	public void GameOver_ScoresHighestFirstMenuSlidesInCameraOrbitsStanding()
	{
		Game game = Play.StartGame(15);
		// P1 falls at once for -2, and 17 s outlasts the 15 s round, so P2 leads with 0.
		P(game, 0).Comp_Transform.position = new Vector3(30f, -25f, 0f);
		Engine.Run(17f);
		DrawnControl[] scores = Engine.Drawn.Where(c => c.Skin == "ScoreBoard" && c.Kind == "Button").ToArray();
		// Scores are ScoreBoard buttons drawn highest first, each tinted with its player's
		// material 0 colour.
		Assert.Equal(new[] { "0", "-2" }, scores.Take(2).Select(c => c.Text));
		Assert.Equal(P(game, 1).PlayerMaterials[0].color, scores[0].Color);
		Assert.Equal(P(game, 0).PlayerMaterials[0].color, scores[1].Color);
		Engine.Run(2f);
		foreach (string button in new[] { "Play Again!", "Arena Selection", "Player Settings" })
			Assert.True(Play.Find(button).Rect.xMax <= Screen.width);
		Assert.Single(Play.Skinned("Sound"));
		Assert.Single(Play.Skinned("Fullscreen"));
		Engine.Run(3f);
		Transform cam = Camera.main.transform;
		Vector3 toPlayer = (P(game, 1).Comp_Transform.position - cam.position).normalized;
		// A dot product above 0.99 means the camera looks within about 8 degrees of the leader,
		// P2. It must also be closer than 7 units to P2.
		Assert.True(Vector3.Dot(cam.forward, toPlayer) > 0.99f);
		Assert.True(Vector3.Distance(cam.position, P(game, 1).Comp_Transform.position) < 7f);
	}

	[Fact]
	public void Pause_ReturnStopsTimeMenuSlidesInResumeCountsDown()
	{
		Game game = Play.StartGame();
		Engine.Run(0.5f);
		Play.Press(KeyCode.Return);
		// Return pauses the round by setting timeScale to 0.
		Assert.Equal(0f, Time.timeScale);
		// The first PlayerInfoBox label must still show the same text after 3 s paused and differ
		// once play has resumed.
		string time = Engine.Drawn.First(c => c.Skin == "PlayerInfoBox" && c.Kind == "Label").Text;
		Engine.Run(3f);
		Assert.Contains(time, Play.Texts());
		DrawnControl resume = Play.Find("Resume");
		Assert.True(resume.Rect.xMax <= Screen.width);
		Play.Click(resume);
		Engine.Frame();
		// Resume restarts the countdown with time still frozen. timeScale is back at 1 by 2.5 s,
		// so the countdown advances while timeScale is 0.
		Assert.Equal("3", Countdown());
		Assert.Equal(0f, Time.timeScale);
		Engine.Run(2.5f);
		Assert.Equal(1f, Time.timeScale);
		Engine.Run(1.5f);
		Assert.DoesNotContain(time, Play.Texts());
	}

	[Fact]
	public void PlayAgain_FadesResetsEverythingAndCountsDownAgain()
	{
		Game game = Play.StartGame(15);
		Vector3 cameraStart = Camera.main.transform.position;
		P(game, 0).Comp_Transform.position = new Vector3(30f, -25f, 0f);
		// After P1's fall and 23 s, well past the 15 s round, the camera has moved away from its
		// start.
		Engine.Run(23f);
		Assert.NotEqual(cameraStart, Camera.main.transform.position);
		Play.Click("Play Again!");
		Engine.Run(0.5f);
		Assert.Contains(Engine.Drawn, c => c.Text == "BlackScreen" && c.Color.a > 0.5f);
		Engine.Run(1f);
		// After the fade, scores, spawn positions, power-ups, the clock and the camera are all
		// back to their starting state. Another countdown follows, and then the clock runs again.
		Assert.Equal(0, P(game, 0).Score);
		Assert.Equal(game.SpawnPoints[0].position, P(game, 0).Comp_Transform.position);
		Assert.Null(GameObject.FindGameObjectWithTag("Powerup"));
		Assert.Contains("0:15", Play.Texts());
		Assert.Equal(cameraStart, Camera.main.transform.position);
		Engine.Run(1f);
		Assert.NotNull(Countdown());
		Engine.Run(3f);
		Assert.Contains("0:14", Play.Texts());
	}

	[Fact]
	public void BackToMenu_PlayerSettingsAndArenaSelectionLoadTheMenuThere()
	{
		Play.StartGame();
		Play.Press(KeyCode.Return);
		Engine.Run(3f);
		// Player Settings replaces the game with the menu, which shows the player selection's
		// PLAY! 1.5 s later.
		Play.Click("Player Settings");
		Engine.Run(2f);
		Assert.NotNull(Object.FindObjectOfType<MenuGUI>());
		Assert.Null(Object.FindObjectOfType<Game>());
		Engine.Run(1.5f);
		Assert.NotNull(Play.Find("PLAY!"));
		Play.Click("PLAY!");
		Engine.Run(6f);
		Play.Press(KeyCode.Return);
		Engine.Run(3f);
		// Arena Selection lands on the arena choice, which is recognised by its GO button.
		Play.Click("Arena Selection");
		Engine.Run(3.5f);
		Assert.NotNull(Play.Find("GO"));
	}

	[Fact]
	public void PowerupSpawn_AtEachPointNextAfterDelayClearedByReset()
	{
		Game game = Play.StartGame(15);
		// At 5.1 s, each spawn point holds a power-up at its own position, read through the
		// private field powerupObject.
		Engine.Run(5.1f);
		foreach (PowerupSpawn spawn in game.PowerupSpawns)
			Assert.Equal(spawn.transform.position, Play.Field<GameObject>(spawn, "powerupObject").transform.position);
		PowerupSpawn first = game.PowerupSpawns[0];
		P(game, 0).Comp_Transform.position = first.transform.position;
		// Standing on the first point takes its power-up within 0.1 s.
		Engine.Run(0.1f);
		Assert.True(Play.Field<GameObject>(first, "powerupObject") == null);
		P(game, 0).Comp_Transform.position = game.SpawnPoints[0].position;
		// The point is still empty 7.9 s after pickup and refilled by 8.2 s, which bounds its
		// refill delay.
		Engine.Run(7.8f);
		Assert.True(Play.Field<GameObject>(first, "powerupObject") == null);
		Engine.Run(0.3f);
		Assert.True(Play.Field<GameObject>(first, "powerupObject") != null);
		// By now 5.1 + 0.1 + 7.8 + 0.3 + 3 = 16.3 s have passed, beyond the 15 s round, so Play
		// Again! is on screen. It must clear every power-up.
		Engine.Run(3f);
		Play.Click("Play Again!");
		Engine.Run(1.5f);
		Assert.Null(GameObject.FindGameObjectWithTag("Powerup"));
	}
}
