/*
 * Tests of game rules driven through a simulated engine: attribute modifier arithmetic, timer
 * display and callbacks, player IDs and key labels, rect placement, menu colour uniqueness, hit
 * scoring and powerup cleanup when a game ends. Each test builds its scene with the Engine or Play
 * helpers, advances simulated time with Engine.Run or Engine.Frame, then checks the state that
 * results.
 */
using System.Linq;
using Tools;
using UnityEngine;
using Xunit;

public class RuleTests
{
	[Fact]
	public void Attribute_AddsFlatBeforeMultiplyingAndRemovesByInstance()
	{
		Attribute attribute = new Attribute(AttributeType.MoveForce, 10f);
		Modifier doubled = new Modifier(AttributeType.MoveForce, 2f, false);
		attribute.AddModifier(doubled);
		attribute.AddModifier(new Modifier(AttributeType.MoveForce, 2f, true));
		// (10 + 2) * 2 = 24: the flat modifier (true) is added before the multiplier (false) is
		// applied.
		Assert.Equal(24f, attribute.Value);
		attribute.AddModifier(new Modifier(AttributeType.MoveForce, 2f, false));
		Assert.Equal(48f, attribute.Value);
		// A fresh modifier with the same fields matches nothing, so removal goes by instance and
		// the value stays 48.
		attribute.RemoveModifier(new Modifier(AttributeType.MoveForce, 2f, false));
		Assert.Equal(48f, attribute.Value);
		attribute.RemoveModifier(doubled);
		Assert.Equal(24f, attribute.Value);
		attribute.ClearAllModifiers();
		Assert.Equal(10f, attribute.Value);
	}

	[Fact]
	public void Timer_RoundsSecondsUpCarriesSixtyAndCallsBackOnceAtZero()
	{
		Timer timer = null;
		Engine.RegisterScene(90, () => { timer = new GameObject("Timer").AddComponent<Timer>(); });
		Engine.Start(90);
		int calls = 0;
		timer.Initialize(119.5f, true, () => calls++);
		// 119.5 rounds up to 120 seconds, which carries into 2:00; after 0.6s, 118.9 rounds up to
		// 1:59.
		Assert.Equal("2:00", timer.ToString());
		Engine.Run(0.6f);
		Assert.Equal("1:59", timer.ToString());
		timer.Reset(true, () => calls++);
		// Reset goes back to the initialized duration and leaves the timer stopped.
		Assert.Equal("2:00", timer.ToString());
		Assert.False(timer.IsTicking);
		timer.Initialize(1.5f, true, null);
		for (int i = 0; i < 80; i++)
		{
			Engine.Frame();
			string shown = timer.ToString();
			if (i == 10 || i == 40 || i == 79) Assert.Equal(i == 10 ? "0:02" : i == 40 ? "0:01" : "0:00", shown);
		}
		Assert.Equal(2, calls);
		timer.Reset(false, () => calls++);
		timer.StartTicking();
		// 2s is more than the 1.5s duration, so the callback given to Reset fires once, taking
		// calls to 3.
		Engine.Run(2f);
		Assert.Equal(3, calls);
	}

	[Fact]
	public void PlayerInfo_IdsCountFromZeroPerSceneAndKeysHaveShortNames()
	{
		Game game = Play.StartGame();
		Assert.Equal(new[] { 0, 1 }, game.Players.Select(p => p.PlayerInfo.ID));
		Assert.Equal(2, PlayerInfo.GetNumberOfPlayers());
		Play.Press(KeyCode.Return);
		Engine.Run(3f);
		Play.Click("Player Settings");
		Engine.Run(3.5f);
		Play.Click("PLAY!");
		Engine.Run(2f);
		// After going back through the menus and starting again, IDs begin at 0 once more instead
		// of going on from 2.
		Assert.Equal(new[] { 0, 1 }, Object.FindObjectOfType<Game>().Players.Select(p => p.PlayerInfo.ID));
		Assert.Equal(new[] { "1", "LCtrl", "KP +", "Left", "'", "<color=red>None</color>", "Space" },
			new[] { KeyCode.Alpha1, KeyCode.LeftControl, KeyCode.KeypadPlus, KeyCode.LeftArrow, KeyCode.Quote, KeyCode.None, KeyCode.Space }.Select(PlayerInfo.KeyCodeToString));
	}

	[Fact]
	public void RectBuilder_AlignmentNamesThePointThatLandsOnThePosition()
	{
		Scenes.Register();
		Engine.Start(1);
		Assert.Equal(new Rect(320f, 180f, 80f, 45f), RectBuilder.Get(50, 50, 10, 10, RectBuilder.Alignment.TopLeft));
		// 50% and 10% give 400,225 and 80x45. TopLeft ends the rect at that point (320 = 400 -
		// 80), the default centres it (360 = 400 - 40), and BottomRight starts it there.
		Assert.Equal(new Rect(360f, 202.5f, 80f, 45f), RectBuilder.Get(50, 50, 10, 10));
		Assert.Equal(new Rect(400f, 225f, 80f, 45f), RectBuilder.Get(50, 50, 10, 10, RectBuilder.Alignment.BottomRight));
		Assert.Equal(new Rect(400f, 215f, 20f, 20f), RectBuilder.Get(50, 50, 10f, 10f, RectBuilder.Alignment.MiddleRight, 2f, 2f));
		Assert.Equal(new Rect(10f, 20f, 20f, 40f), RectBuilder.Get(10f, 20f, 10f, 20f, RectBuilder.Alignment.BottomRight, false, 2f, 2f));
		// With false the position 10,20 is kept as given; with true it is scaled by 2 like the
		// size.
		Assert.Equal(new Rect(20f, 40f, 20f, 40f), RectBuilder.Get(10f, 20f, 10f, 20f, RectBuilder.Alignment.BottomRight, true, 2f, 2f));
	}

	[Fact]
	public void MenuColours_StayUniqueAndUnchangedWhenNoColourIsFree()
	{
		Play.ToPlayerSelection();
		for (int i = 0; i < 6; i++) Play.Click("+1 Player");
		Color[] before = Play.Skinned("Keys").Where((c, i) => i % 2 == 1).Select(c => c.Color).ToArray();
		// Two starting players plus six added give eight players, and the odd-indexed Keys skins
		// show eight different colours.
		Assert.Equal(8, before.Distinct().Count());
		Play.Click(Play.Skinned("Keys")[1]);
		// With every colour taken, clicking changes nothing.
		Assert.Equal(before, Play.Skinned("Keys").Where((c, i) => i % 2 == 1).Select(c => c.Color));
		Play.Click("-1 Player");
		Play.Click(Play.Skinned("Keys")[1]);
		// Removing a player frees the eighth colour, and the next click picks it.
		Assert.Equal(before[7], Play.Skinned("Keys")[1].Color);
	}

	[Fact]
	public void Score_HitterScoresUntilTheVictimHasLandedForAfterHitTime()
	{
		Game game = Play.StartGame();
		Player hitter = game.Players[0], victim = game.Players[1];
		victim.SetWhomWasIHitBy(hitter);
		victim.Comp_Transform.position = new Vector3(30f, -25f, 0f);
		Engine.Run(0.2f);
		Assert.Equal(1, hitter.Score);
		Assert.Equal(0, victim.Score);
		Engine.Run(3f);
		victim.SetWhomWasIHitBy(hitter);
		victim.OnGroundEnter();
		// The victim stays on the ground for longer than the after-hit time, so the next fall no
		// longer counts for the hitter.
		Engine.Run(2.1f);
		victim.Comp_Transform.position = new Vector3(30f, -25f, 0f);
		Engine.Run(0.2f);
		Assert.Equal(1, hitter.Score);
		// The hitter keeps 1 and the victim drops to -2.
		Assert.Equal(-2, victim.Score);
	}

	[Fact]
	public void GameOver_CancelsThePendingPowerupSpawns()
	{
		Game game = Play.StartGame(15);
		Engine.Run(7.2f);
		PowerupSpawn spawn = game.PowerupSpawns[0];
		game.Players[0].Comp_Transform.position = spawn.transform.position;
		Engine.Run(0.1f);
		game.Players[0].Comp_Transform.position = game.SpawnPoints[0].position;
		Engine.Run(15f);
		// The powerup spawned after the pickup is gone once the 15-second game is over.
		Assert.True(Play.Field<GameObject>(spawn, "powerupObject") == null);
	}
}
