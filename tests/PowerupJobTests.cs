/*
 * Exercises each power-up and a few moving scene parts in a started round. Play.Take drops a copy
 * of the named prefab on a player and runs two frames. The test then reads attributes, layer,
 * material and trail renderers, runs the effect's duration and checks that they are restored. The
 * assertions imply base values of HitForceXZ 60, HitForceY 80, HitForceDivider 5 and MoveForce
 * 1.4. Trail index 0 goes with QuadDamage, 1 with DoubleHitForce, 2 with FastForceLoad and 3 with
 * SlowDown.
 */
using System.Linq;
using Tools;
using UnityEngine;
using Xunit;

public class PowerupJobTests
{
	static Player P(Game game, int i) { return game.Players[i]; }

	[Fact]
	public void Ghost_SeeThroughOnLayer11ForTenSeconds()
	{
		Game game = Play.StartGame();
		Play.Take(game, "Ghost", P(game, 0));
		// Ghost moves the player to layer 11 with material 1 at alpha 0.6. After 10 s, layer 8 and
		// material 0 return.
		Assert.Equal(11, P(game, 0).gameObject.layer);
		Assert.Same(P(game, 0).PlayerMaterials[1], P(game, 0).Comp_MeshRenderer.sharedMaterial);
		Assert.Equal(0.6f, P(game, 0).Comp_MeshRenderer.sharedMaterial.color.a);
		Engine.Run(10f);
		Assert.Equal(8, P(game, 0).gameObject.layer);
		Assert.Same(P(game, 0).PlayerMaterials[0], P(game, 0).Comp_MeshRenderer.sharedMaterial);
	}

	[Fact]
	public void Darkness_OtherPlayersFadeInAndOutForFiveSeconds()
	{
		Game game = Play.StartGame();
		Play.Take(game, "Darkness", P(game, 0));
		Assert.Same(P(game, 0).PlayerMaterials[0], P(game, 0).Comp_MeshRenderer.sharedMaterial);
		// Only the other players switch to their material 1, while the taker keeps material 0.
		Material dark = P(game, 1).Comp_MeshRenderer.sharedMaterial;
		Assert.Same(P(game, 1).PlayerMaterials[1], dark);
		float min = 1f, max = 0f;
		// Over 200 frames, alpha must dip below 0.05 and then rise above 0.15. max only counts
		// after the dip, so a fade that just stays dark fails.
		for (int i = 0; i < 200; i++)
		{
			Engine.Frame();
			min = System.Math.Min(min, dark.color.a);
			if (min < 0.05f) max = System.Math.Max(max, dark.color.a);
		}
		Assert.True(min < 0.05f && max > 0.15f);
		Engine.Run(1f);
		Assert.Same(P(game, 1).PlayerMaterials[0], P(game, 1).Comp_MeshRenderer.sharedMaterial);
	}

	[Fact]
	public void DoubleHitForce_DoublesForcesWithTrailForTenSeconds()
	{
		Game game = Play.StartGame();
		Play.Take(game, "DoubleHitForce", P(game, 0));
		// Doubled from the base values: 60 * 2 = 120 and 80 * 2 = 160.
		Assert.Equal(120f, P(game, 0).GetAttributeValue(AttributeType.HitForceXZ));
		Assert.Equal(160f, P(game, 0).GetAttributeValue(AttributeType.HitForceY));
		Assert.True(P(game, 0).Comp_PowerupTrailRenderers[1].enabled);
		Engine.Run(10f);
		Assert.Equal(60f, P(game, 0).GetAttributeValue(AttributeType.HitForceXZ));
		// Two and a half seconds after the effect ends, its trail must be off.
		Engine.Run(2.5f);
		Assert.False(P(game, 0).Comp_PowerupTrailRenderers[1].enabled);
	}

	[Fact]
	public void FastForceLoad_HalvesDividerWithTrailForTenSeconds()
	{
		Game game = Play.StartGame();
		Play.Take(game, "FastForceLoad", P(game, 0));
		// Halved from the base divider: 5 / 2 = 2.5.
		Assert.Equal(2.5f, P(game, 0).GetAttributeValue(AttributeType.HitForceDivider));
		Assert.True(P(game, 0).Comp_PowerupTrailRenderers[2].enabled);
		Engine.Run(10f);
		Assert.Equal(5f, P(game, 0).GetAttributeValue(AttributeType.HitForceDivider));
		Engine.Run(2.5f);
		Assert.False(P(game, 0).Comp_PowerupTrailRenderers[2].enabled);
	}

	[Fact]
	public void QuadDamage_FourTimesForceQuarterDividerForSixSeconds()
	{
		Game game = Play.StartGame();
		Play.Take(game, "QuadDamage", P(game, 0));
		// Quadrupled forces (60 * 4 = 240, 80 * 4 = 320) and a quartered divider (5 / 4 = 1.25).
		Assert.Equal(240f, P(game, 0).GetAttributeValue(AttributeType.HitForceXZ));
		Assert.Equal(320f, P(game, 0).GetAttributeValue(AttributeType.HitForceY));
		Assert.Equal(1.25f, P(game, 0).GetAttributeValue(AttributeType.HitForceDivider));
		Assert.True(P(game, 0).Comp_PowerupTrailRenderers[0].enabled);
		Engine.Run(6f);
		Assert.Equal(80f, P(game, 0).GetAttributeValue(AttributeType.HitForceY));
		Engine.Run(2.5f);
		Assert.False(P(game, 0).Comp_PowerupTrailRenderers[0].enabled);
	}

	[Fact]
	public void Slap_ThrowsUpOthersNotSpawnProtected()
	{
		Game game = Play.StartGame();
		// Spawn protection keeps P2 from being slapped upward.
		P(game, 1).AddPowerup(Powerup.SpawnProtection, 2.5f);
		Play.Take(game, "Slap", P(game, 0));
		Assert.Equal(0f, P(game, 1).Comp_RigidBody.velocity.y);
		Engine.Run(3f);
		Play.Take(game, "DoubleHitForce", P(game, 0));
		Engine.Run(0.5f);
		Play.Take(game, "Slap", P(game, 0));
		// With DoubleHitForce, HitForceY is 160, so the expected speed is 160 * 0.7 * 0.02 / mass
		// = 2.24 / mass. The measured y speed must lie within 90 to 100% of that.
		float expected = 160f * 0.7f * 0.02f / P(game, 1).Comp_RigidBody.mass;
		Assert.InRange(P(game, 1).Comp_RigidBody.velocity.y, expected * 0.9f, expected);
		// The slap unhinges P2 and leaves the slapper's y speed at 0.
		Assert.Null(P(game, 1).hingeJoint);
		Assert.Equal(0f, P(game, 0).Comp_RigidBody.velocity.y);
	}

	[Fact]
	public void SlowDown_OthersMoveForceDropsWithTrailForFiveSeconds()
	{
		Game game = Play.StartGame();
		Play.Take(game, "SlowDown", P(game, 0));
		Assert.Equal(1.4f, P(game, 0).GetAttributeValue(AttributeType.MoveForce));
		// The taker keeps 1.4, and others drop to 1.12, which is 1.4 * 0.8.
		Assert.Equal(1.12f, P(game, 1).GetAttributeValue(AttributeType.MoveForce), 5);
		Assert.True(P(game, 1).Comp_PowerupTrailRenderers[3].enabled);
		Engine.Run(5f);
		Assert.Equal(1.4f, P(game, 1).GetAttributeValue(AttributeType.MoveForce));
		Engine.Run(2.5f);
		Assert.False(P(game, 1).Comp_PowerupTrailRenderers[3].enabled);
	}

	[Fact]
	public void PowerupRules_NotHeldTwiceEndOnTimeAndAtOnceOnDeathOrReset()
	{
		Game game = Play.StartGame(30);
		Play.Take(game, "QuadDamage", P(game, 0));
		Engine.Run(3f);
		Play.Take(game, "QuadDamage", P(game, 0));
		// A second QuadDamage neither stacks (still 240, not 960) nor renews. The effect ends 6 s
		// after the first pickup, back at 60.
		Assert.Equal(240f, P(game, 0).GetAttributeValue(AttributeType.HitForceXZ));
		Engine.Run(3f);
		Assert.Equal(60f, P(game, 0).GetAttributeValue(AttributeType.HitForceXZ));

		Play.Take(game, "QuadDamage", P(game, 0));
		// Dying ends a held power-up at once, trail and all.
		P(game, 0).Comp_Transform.position = new Vector3(30f, -25f, 0f);
		Engine.Run(0.2f);
		Assert.False(P(game, 0).Comp_PowerupTrailRenderers[0].enabled);
		Assert.Equal(60f, P(game, 0).GetAttributeValue(AttributeType.HitForceXZ));

		Engine.Run(1.5f);
		Play.Take(game, "Ghost", P(game, 1));
		Play.Press(KeyCode.Return);
		Engine.Run(3f);
		// Play Again! from the pause menu clears P2's Ghost, restoring layer 8 and material 0.
		Play.Click("Play Again!");
		Engine.Run(1.5f);
		Assert.Equal(8, P(game, 1).gameObject.layer);
		Assert.Same(P(game, 1).PlayerMaterials[0], P(game, 1).Comp_MeshRenderer.sharedMaterial);
	}

	[Fact]
	public void DirectionMarker_ArrowAtScreenEdgeInPlayerColourWhenOffScreen()
	{
		Game game = Play.StartGame();
		SpriteRenderer arrow = P(game, 0).Comp_DirectionMarker.GetComponent<SpriteRenderer>();
		Assert.False(arrow.enabled);
		// At x 25 the player is off screen, so the arrow shows in the player's colour at the
		// screen's edge: viewport x about 0.978, depth 2.
		P(game, 0).Comp_Transform.position = new Vector3(25f, 1f, 0f);
		Engine.Frame();
		Assert.True(arrow.enabled);
		Assert.Equal(P(game, 0).Comp_MeshRenderer.sharedMaterial.color, arrow.color);
		Vector3 onScreen = Camera.main.WorldToViewportPoint(arrow.transform.position);
		Assert.Equal(0.978f, onScreen.x, 2);
		Assert.Equal(2f, onScreen.z, 2);
		P(game, 0).Comp_Transform.position = new Vector3(0f, 1f, 0f);
		Engine.Frame();
		Assert.False(arrow.enabled);
	}

	[Fact]
	public void LightningBall_UnjointsPushesAwayAndSounds()
	{
		Game game = Play.StartGame();
		LightningBall ball = Object.FindObjectOfType<LightningBall>();
		Assert.NotNull(P(game, 0).hingeJoint);
		Engine.Played.Clear();
		P(game, 0).Comp_Transform.position = ball.transform.position + new Vector3(0.5f, 0f, 0f);
		Engine.Frame();
		Assert.Contains("Lightning", Engine.Played);
		Assert.Null(P(game, 0).hingeJoint);
		Assert.True(P(game, 0).Comp_RigidBody.velocity.x > 10f);
	}

	[Fact]
	public void MovingParts_TurnSpinWalkCircleAndEffectsEnd()
	{
		Game game = Play.StartGame();
		Engine.Run(5.1f);
		Transform powerup = GameObject.FindGameObjectWithTag("Powerup").transform;
		float yaw = powerup.eulerAngles.y;
		Engine.Run(0.5f);
		// The powerup turns 45 degrees in 0.5 s, and the angle is compared modulo 360.
		Assert.Equal(Mathf.Repeat(yaw + 45f, 360f), powerup.eulerAngles.y, 0);

		RandomRot marker = Object.FindObjectOfType<RandomRot>();
		// The marker's random spin about Y lies within its configured min and max.
		Assert.InRange(marker.rotation.y, marker.RotationMinSpeed.y, marker.RotationMaxSpeed.y);

		// Copies placed away from the arena let each effect child be checked for 20 frames. The
		// DoubleHitForce child stays on a square of half-side 0.65, and the Slap child on a circle
		// of radius 0.8.
		GameObject dhf = (GameObject)Object.Instantiate(game.PowerupPrefabs.First(p => p.name == "DoubleHitForce"), new Vector3(0f, 5f, 40f), Quaternion.identity);
		GameObject slap = (GameObject)Object.Instantiate(game.PowerupPrefabs.First(p => p.name == "Slap"), new Vector3(5f, 5f, 40f), Quaternion.identity);
		for (int i = 0; i < 20; i++)
		{
			Engine.Frame();
			Vector3 square = dhf.GetComponentInChildren<EffectRotation>().transform.localPosition;
			Assert.Equal(0.65f, System.Math.Max(System.Math.Abs(square.x), System.Math.Abs(square.z)), 3);
			Assert.Equal(0.8f, slap.GetComponentInChildren<EffectRotation2>().transform.localPosition.magnitude, 3);
		}

		Transform skybox = game.SkyboxCamera.transform;
		Play.Press(KeyCode.Return);
		Engine.Run(1f);
		Quaternion before = skybox.rotation;
		Engine.Run(1f);
		// The skybox keeps turning while the round is paused.
		Assert.NotEqual(before.eulerAngles, skybox.rotation.eulerAngles);

		EffectHandler effect = game.RespawnEffects[0];
		// Once set, PlayNow starts the effect. Because DestroyAfterwards is set, it is stopped and
		// destroyed within 0.7 s, and Unity's == then reports it as null.
		effect.DestroyAfterwards = true;
		Play.Click("Resume");
		Engine.Run(3f);
		effect.PlayNow = true;
		Engine.Frame();
		Assert.True(effect.GetComponentInChildren<ParticleSystem>().isPlaying);
		Engine.Run(0.7f);
		Assert.False(effect.GetComponentInChildren<ParticleSystem>().isPlaying);
		Assert.True(effect == null);
	}
}
