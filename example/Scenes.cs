using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part: builds in code what the menu scene (build index 0) and the two arena scenes
/// (1 and 2) would hold, with their prefabs and blank placeholder art.
/// </summary>
public static class Scenes
{
	static readonly Color[] Colors = {
		new Color(1f, 0f, 0f), new Color(0f, 0.4f, 1f), new Color(0f, 0.8f, 0f), new Color(1f, 1f, 0f),
		new Color(1f, 0.5f, 0f), new Color(0.6f, 0f, 1f), new Color(0f, 1f, 1f), new Color(1f, 0.4f, 0.7f) };

	public static void Register()
	{
		Engine.RegisterScene(0, BuildMenu);
		Engine.RegisterScene(1, () => BuildArena(0));
		Engine.RegisterScene(2, () => BuildArena(1));
	}

	// ---------------------------------------------------------------- placeholders

	static GameObject Obj(string name, Vector3 position, Transform parent = null, string tag = null)
	{
		GameObject go = new GameObject(name);
		if (tag != null) go.tag = tag;
		if (parent != null) go.transform.parent = parent;
		go.transform.position = position;
		return go;
	}

	static BoxCollider Box(GameObject go, Vector3 size, Vector3 center, bool trigger = false)
	{
		BoxCollider box = go.AddComponent<BoxCollider>();
		box.size = size;
		box.center = center;
		box.isTrigger = trigger;
		return box;
	}

	static Texture2D Tex(string name) { return new Texture2D(1, 1) { name = name }; }
	static Material Mat(string name, Color color) { return new Material(Shader.Find("Diffuse")) { name = name, color = color }; }
	static AudioClip Clip(string name) { return AudioClip.Create(name, 1, 1, 44100, false); }
	static GUISkin Skin(string name) { return new GUISkin { name = name }; }

	static Material[] Mats(string kind, float alpha)
	{
		Material[] mats = new Material[Colors.Length];
		for (int i = 0; i < mats.Length; i++)
			mats[i] = Mat(kind + i, new Color(Colors[i].r, Colors[i].g, Colors[i].b, alpha));
		return mats;
	}

	static Texture[] Texs(string kind, int count)
	{
		Texture[] texs = new Texture[count];
		for (int i = 0; i < count; i++) texs[i] = Tex(kind + i);
		return texs;
	}

	/// <summary>A particle effect that plays at once, stops after its active time and destroys itself.</summary>
	static GameObject EffectPrefab(string name)
	{
		GameObject effect = Obj(name, Vector3.zero);
		EffectHandler handler = effect.AddComponent<EffectHandler>();
		handler.PlayNow = true;
		handler.DestroyAfterwards = true;
		handler.DestroyDelay = 0.5f;
		Obj("Particles", Vector3.zero, effect.transform).AddComponent<ParticleSystem>();
		Obj("Sparks", Vector3.zero, effect.transform).AddComponent<ParticleEmitter>();
		return Engine.Prefab(effect);
	}

	// ---------------------------------------------------------------- menu scene

	static void BuildMenu()
	{
		GameObject mainCamera = Obj("Main Camera", Vector3.zero, null, "MainCamera");
		mainCamera.AddComponent<Camera>();
		MenuCamera menuCamera = mainCamera.AddComponent<MenuCamera>();

		GameObject skybox = Obj("Skybox Camera", Vector3.zero);
		skybox.AddComponent<Camera>();
		MenuCamera skyboxCamera = skybox.AddComponent<MenuCamera>();
		skyboxCamera.FloatModeMaxRotationSpeed = new Vector3(5f, 5f, 5f);
		skyboxCamera.FloatModeMinRotationSpeed = new Vector3(1f, 1f, 1f);
		skyboxCamera.TwistModeMaxRotationSpeed = new Vector3(1f, 1f, 1f);
		skyboxCamera.TwistModeMinRotationSpeed = new Vector3(0.2f, 0.2f, 0.2f);

		// The presentation cube shown on the player screen, one per slot.
		GameObject playerPrefab = Obj("MenuPlayer", Vector3.zero);
		playerPrefab.AddComponent<MeshRenderer>().sharedMaterial = Mat("MenuPlayer", Color.white);
		playerPrefab.AddComponent<PlayerPresentation>().RotationSpeed = new Vector3(0f, 30f, 0f);
		Obj("DirectionIndicator", Vector3.zero, playerPrefab.transform).AddComponent<MeshRenderer>();
		Engine.Prefab(playerPrefab);

		GameObject[] arenaPrefabs = new GameObject[2];
		for (int i = 0; i < arenaPrefabs.Length; i++)
		{
			GameObject arena = Obj("ArenaPreview" + (i + 1), Vector3.zero);
			arena.AddComponent<MeshRenderer>().sharedMaterial = Mat("Arena" + (i + 1), Color.white);
			ArenaInfo info = arena.AddComponent<ArenaInfo>();
			info.Name = "Arena " + (i + 1);
			info.MaxNumberOfPlayers = i == 0 ? 8 : 4;
			arenaPrefabs[i] = Engine.Prefab(arena);
		}

		// A 3D button behind the PLAY label: clicking it plays its effect.
		GameObject playButton = Obj("PlayButton3D", new Vector3(-4f, -0.4f, 5f));
		Box(playButton, new Vector3(1.5f, 0.5f, 0.2f), Vector3.zero);
		Button button = playButton.AddComponent<Button>();
		button.effectToPlay = EffectPrefab("ButtonEffect").transform;
		button.effectPos = playButton.transform.position;
		button.effectAngle = -90f;

		MenuGUI gui = Obj("MenuGUI", Vector3.zero).AddComponent<MenuGUI>();
		gui.SkyboxCamera = skyboxCamera;
		gui.PlayerPrefab = playerPrefab;
		gui.PowerLevel0Textures = Texs("PowerLevel0_", Colors.Length);
		gui.PlayerStandardMaterials = Mats("Player", 1f);
		gui.PlayerTransparentMaterials = Mats("PlayerTransparent", 0.5f);
		gui.DirectionIndicatorMaterials = Mats("DirectionIndicator", 1f);
		gui.DirectionIndicatorTransparentMaterials = Mats("DirectionIndicatorTransparent", 0.5f);
		gui.ArenaPrefabs = arenaPrefabs;
		gui.HowToImages = Texs("HowTo", 7);
		gui.BlackScreenTexture = Tex("BlackScreen");
		gui.FadeSpeed = 4f;
		gui.MainMenuSkin = Skin("MainMenu"); gui.MenuGameNameLabelSkin = Skin("GameName");
		gui.PlayerSelectionKeysSkin = Skin("Keys"); gui.PlayerSelectionPressKeySkin = Skin("PressKey");
		gui.AdvancedOptionsSkin = Skin("AdvancedOptions"); gui.AdvancedOptionsButtonSkin = Skin("AdvancedOptionsButton");
		gui.AdvancedOptionsButtonAddSkin = Skin("Add"); gui.AdvancedOptionsButtonSubSkin = Skin("Sub");
		gui.AdvancedOptionsButtonReturnSkin = Skin("Return"); gui.MenuSoundButtonSkin = Skin("Sound");
		gui.MenuSoundOffButtonSkin = Skin("SoundOff"); gui.MenuFullscreenButtonSkin = Skin("Fullscreen");
		gui.DownButton = Skin("Down"); gui.CreditsSkin = Skin("Credits");
	}

	// ---------------------------------------------------------------- arena scenes

	static void BuildArena(int arenaIndex)
	{
		GameObject mainCamera = Obj("Main Camera", new Vector3(0f, 14f, -12f), null, "MainCamera");
		mainCamera.AddComponent<Camera>();
		mainCamera.transform.LookAt(Vector3.zero);
		GameObject blackScreen = Obj("BlackScreen", mainCamera.transform.position + mainCamera.transform.forward * 0.5f, mainCamera.transform);
		blackScreen.AddComponent<MeshRenderer>().sharedMaterial = Mat("BlackScreen", Color.black);

		GameObject side = Obj("Side Camera", new Vector3(0f, 30f, 0f));
		Camera sideCamera = side.AddComponent<Camera>();
		SkyboxCamera skyboxCamera = Obj("Skybox Camera", Vector3.zero).AddComponent<SkyboxCamera>();
		skyboxCamera.gameObject.AddComponent<Camera>();
		skyboxCamera.Angles = new Vector3(1f, 2f, 0f);

		// The floating arena: a wide slab that circles slowly.
		float half = arenaIndex == 0 ? 6f : 5f;
		GameObject arena = Obj("Arena", Vector3.zero, null, "Arena");
		Box(arena, new Vector3(half * 2f, 1f, half * 2f), Vector3.zero);
		arena.AddComponent<Rigidbody>().isKinematic = true;
		arena.AddComponent<ArenaMove>();

		Transform[] spawnPoints = new Transform[8];
		for (int i = 0; i < spawnPoints.Length; i++)
		{
			float angle = i * Mathf.PI * 2f / spawnPoints.Length;
			spawnPoints[i] = Obj("SpawnPoint" + i, new Vector3(Mathf.Sin(angle) * 3.5f, 0.99f, Mathf.Cos(angle) * 3.5f)).transform;
			spawnPoints[i].LookAt(new Vector3(0f, 0.99f, 0f));
		}

		Transform[] respawnPoints = new Transform[4];
		EffectHandler[] respawnEffects = new EffectHandler[4];
		for (int i = 0; i < respawnPoints.Length; i++)
		{
			float angle = (i + 0.5f) * Mathf.PI * 0.5f;
			respawnPoints[i] = Obj("RespawnPoint" + i, new Vector3(Mathf.Sin(angle) * 2f, 0.99f, Mathf.Cos(angle) * 2f)).transform;
			respawnPoints[i].LookAt(new Vector3(0f, 0.99f, 0f));
			GameObject effect = Obj("RespawnEffect" + i, respawnPoints[i].position);
			respawnEffects[i] = effect.AddComponent<EffectHandler>();
			Obj("Particles", effect.transform.position, effect.transform).AddComponent<ParticleSystem>();
			RandomRot marker = Obj("SpawnMarker" + i, respawnPoints[i].position, respawnPoints[i]).AddComponent<RandomRot>();
			marker.RotationMinSpeed = new Vector3(10f, 20f, 10f);
			marker.RotationMaxSpeed = new Vector3(40f, 90f, 40f);
		}

		GameObject lightning = Obj("LightningBall", new Vector3(0f, 1f, -half + 1f));
		Box(lightning, Vector3.one, Vector3.zero);
		lightning.AddComponent<AudioSource>().clip = Clip("Lightning");
		lightning.AddComponent<LightningBall>();

		GameObject playerPrefab = PlayerPrefab();
		GameObject[] powerups = PowerupPrefabs();
		GameObject timerPrefab = Obj("Timer", Vector3.zero);
		timerPrefab.AddComponent<Timer>();
		Engine.Prefab(timerPrefab);

		GameObject gameObject = Obj("Game", Vector3.zero);
		List<PowerupSpawn> spawns = new List<PowerupSpawn>();
		Game game = gameObject.AddComponent<Game>();
		foreach (Vector3 position in new[] { new Vector3(-2.5f, 1f, 0f), new Vector3(2.5f, 1f, 0f) })
		{
			PowerupSpawn spawn = Obj("PowerupSpawn", position).AddComponent<PowerupSpawn>();
			spawn.game = game;
			spawn.PowerupPrefabs = powerups;
			spawns.Add(spawn);
		}

		game.PlayerPrefab = new[] { playerPrefab };
		game.PowerupPrefabs = powerups;
		game.SpawnPoints = spawnPoints;
		game.RespawnPoints = respawnPoints;
		game.RespawnEffects = respawnEffects;
		game.PowerupSpawns = spawns;
		game.TimerPrefab = timerPrefab;
		game.SideCamera = sideCamera;
		game.SkyboxCamera = skyboxCamera;
		game.CountdownClips = new[] { Clip("Go"), Clip("One"), Clip("Two"), Clip("Three") };
		game.Comp_AudioSource_Countdown = gameObject.AddComponent<AudioSource>();
		game.BlackScreenTexture = Tex("BlackScreen");
		game.DoorSpeed = 5f;
		game.GUIFadeSpeed = 4f;
		game.CameraFadeSpeed = 4f;
		game.CameraOrbitingTime = 3f;
		game.BlackScreenTime = 0.5f;
		game.cameraOrbitRadius = 5f;
		game.cameraOrbitHeight = 3f;
		game.cameraOrbitSpeed = 2f;
		game.cameraOrbitAngleChange = 0.01f;
		game.PlayerInfoBoxSkin = Skin("PlayerInfoBox"); game.ScoreBoardBoxSkin = Skin("ScoreBoard");
		game.OptionsBoxSkin = Skin("Options"); game.CountdownSkin = Skin("Countdown");
		game.SoundButtonSkin = Skin("Sound"); game.SoundOffButtonSkin = Skin("SoundOff");
		game.FullscreenButtonSkin = Skin("Fullscreen"); game.MenuKeyTipSkin = Skin("MenuKeyTip");
	}

	/// <summary>The player cube with the children Player looks up, its front hit detector and its trails.</summary>
	static GameObject PlayerPrefab()
	{
		GameObject player = Obj("Player", Vector3.zero, null, "Player");
		player.layer = 8;
		player.AddComponent<MeshRenderer>().sharedMaterial = Mat("PlayerDefault", Color.white);
		Box(player, Vector3.one, Vector3.zero);
		Rigidbody body = player.AddComponent<Rigidbody>();
		body.mass = 0.25f;
		body.drag = 1f;
		player.AddComponent<AudioSource>();

		Obj("DirectionIndicator", new Vector3(0f, 0.51f, 0.3f), player.transform).AddComponent<MeshRenderer>().sharedMaterial = Mat("DirectionDefault", Color.white);
		Obj("Shadow", new Vector3(0f, 2f, 0f), player.transform).AddComponent<Projector>();
		GameObject spawnMarker = Obj("SpawnProtectionMarker", new Vector3(0f, 1f, 0f), player.transform);
		spawnMarker.AddComponent<SpriteRenderer>().enabled = false;
		spawnMarker.AddComponent<SpawnProtectionMarker>();
		GameObject directionMarker = Obj("DirectionMarker", Vector3.zero, player.transform);
		directionMarker.AddComponent<SpriteRenderer>();
		directionMarker.AddComponent<DirectionMarker>().VisibilityTester = player;
		GameObject hitDetector = Obj("HitDetector", Vector3.zero, player.transform);
		Box(hitDetector, new Vector3(0.8f, 0.8f, 0.3f), new Vector3(0f, 0f, 0.6f), true);
		hitDetector.AddComponent<HitDetector>();

		GameObject respawnTrails = Obj("RespawnTrails", Vector3.zero, player.transform);
		TrailRenderer[] respawnTrailRenderers = new TrailRenderer[2];
		for (int i = 0; i < respawnTrailRenderers.Length; i++)
			respawnTrailRenderers[i] = Obj("RespawnTrail" + i, Vector3.zero, respawnTrails.transform).AddComponent<TrailRenderer>();
		respawnTrails.SetActive(false);
		TrailRenderer[] powerupTrails = new TrailRenderer[4];
		for (int i = 0; i < powerupTrails.Length; i++)
		{
			powerupTrails[i] = Obj("PowerupTrail" + i, Vector3.zero, player.transform).AddComponent<TrailRenderer>();
			powerupTrails[i].enabled = false;
		}

		Player script = player.AddComponent<Player>();
		script.PowerLevelTextures = Texs("PowerLevel", 4);
		script.PunchSounds = new[] { Clip("Punch0"), Clip("Punch1") };
		script.DeathEffect = EffectPrefab("DeathEffect");
		script.HitEffect = EffectPrefab("HitEffect");
		script.Comp_RespawnTrails = respawnTrails;
		script.Comp_RespawnTrailRenderers = respawnTrailRenderers;
		script.Comp_PowerupTrailRenderers = powerupTrails;
		return Engine.Prefab(player);
	}

	/// <summary>One prefab per power-up, each a spinning trigger; two carry a moving effect.</summary>
	static GameObject[] PowerupPrefabs()
	{
		GameObject[] prefabs = new GameObject[7];
		for (int i = 0; i < prefabs.Length; i++)
		{
			GameObject powerup = Obj("Powerup" + i, Vector3.zero, null, "Powerup");
			Box(powerup, Vector3.one, Vector3.zero, true);
			powerup.AddComponent<PowerupRotation>().Rotation = new Vector3(0f, 90f, 0f);
			switch (i)
			{
				case 0: powerup.name = "Ghost"; powerup.AddComponent<BecomeGhost>(); break;
				case 1: powerup.name = "Darkness"; powerup.AddComponent<Darkness>(); break;
				case 2:
					powerup.name = "DoubleHitForce"; powerup.AddComponent<DoubleHitForce>();
					Obj("Effect", Vector3.zero, powerup.transform).AddComponent<EffectRotation>();
					break;
				case 3: powerup.name = "FastForceLoad"; powerup.AddComponent<FastForceLoad>(); break;
				case 4: powerup.name = "QuadDamage"; powerup.AddComponent<QuadDamage>(); break;
				case 5:
					powerup.name = "Slap"; powerup.AddComponent<Slap>();
					Obj("Effect", Vector3.zero, powerup.transform).AddComponent<EffectRotation2>();
					break;
				default: powerup.name = "SlowDown"; powerup.AddComponent<SlowDownEnemies>(); break;
			}
			prefabs[i] = Engine.Prefab(powerup);
		}
		return prefabs;
	}
}
