using UnityEngine;

/// <summary>
/// The prefabs that the scripts load by a fixed path ("Music/_MusicPlayer", "Prefabs/Player", "Prefabs/SaveIndicator"),
/// built in code in their plainest working form. The host registers them once at start-up with Register().
/// </summary>
public static class ProjectAssets {
	public static void Register() {
		EngineHost.RegisterAsset("Music/_MusicPlayer", EngineHost.BuildAsset(MusicPlayerPrefab));
		EngineHost.RegisterAsset("Prefabs/Player", EngineHost.BuildAsset(PlayerPrefab));
		EngineHost.RegisterAsset("Prefabs/SaveIndicator", EngineHost.BuildAsset(SaveIndicatorPrefab));
		// The gallery's animatics are art: each is a blank placeholder.
		foreach (string animatic in new string[] { "AdventureStart", "AdventureEnd", "BowhemothStart", "BowhemothEnd", "SpaceStartAnim", "SpaceEndAnim" }) {
			EngineHost.RegisterAsset("Gallery/Animatics/" + animatic, EngineHost.BuildAsset(() => new GameObject(animatic)));
		}
	}

	static GameObject MusicPlayerPrefab() {
		GameObject player = new GameObject("_MusicPlayer");
		player.AddComponent<AudioSource>().loop = true;
		player.AddComponent<MusicPlayer>();
		return player;
	}

	static GameObject PlayerPrefab() {
		GameObject player = new GameObject("Player");
		player.tag = "Player";
		player.layer = LayerMask.NameToLayer("Player");
		player.AddComponent<Rigidbody>().constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionZ;
		BoxCollider box = player.AddComponent<BoxCollider>();
		box.size = new Vector3(1, 2, 1);
		player.AddComponent<PhotonView>();
		MovementController mc = player.AddComponent<MovementController>();
		player.AddComponent<PlayerInput>();
		player.AddComponent<HitPlayer>().enabled = false; //a player does not hurt whoever touches them
		mc.collider = box;
		mc.jumpStrength = 9; mc.walkSpeed = 1.5f; mc.maxWalk = 8; mc.maxCooldownWalk = 2;
		mc.maxFall = 15; mc.maxCooldownFall = 8; mc.jumpDampen = 20; mc.boostSpeed = 18; mc.boostTime = 0.25f; mc.punchCooldown = 0.35f;
		foreach (string skeletonName in new string[] { "HueSprite", "ValSprite" }) {
			GameObject child = new GameObject(skeletonName);
			child.transform.parent = player.transform;
			child.transform.localPosition = new Vector3(-0.0541687f, -0.5327988f, -2.75f);
			MeshRenderer renderer = child.AddComponent<MeshRenderer>();
			SkeletonAnimation skeleton = child.AddComponent<SkeletonAnimation>();
			skeleton.skeletonData = new Spine.SkeletonData(new string[0], System.Enum.GetNames(typeof(PlayerAnimations)));
			skeleton.loop = true;
			child.AddComponent<Animator>();
			child.AddComponent<AnimationSetter>().female = skeletonName == "ValSprite";
			if (mc.sprite == null) {
				mc.sprite = renderer;
			}
		}
		//the punch: a trigger around the fist with a tinted swing, on the player layer so the player's own casts pass it
		mc.punchObj = EngineHost.BuildAsset(() => {
			GameObject punchObject = new GameObject("Punch");
			punchObject.layer = LayerMask.NameToLayer("Player");
			SphereCollider reach = punchObject.AddComponent<SphereCollider>();
			reach.isTrigger = true;
			reach.radius = 1;
			Punch punch = punchObject.AddComponent<Punch>();
			punch.visual = new GameObject("Visual");
			punch.visual.transform.parent = punchObject.transform;
			punch.visual.AddComponent<SpriteRenderer>();
			punch.particle = EngineHost.BuildAsset(() => EffectPrefab("HitParticles"));
			return punchObject;
		});
		mc.landingParticles = EngineHost.BuildAsset(() => EffectPrefab("LandingParticles"));
		mc.runningParticles = EngineHost.BuildAsset(() => EffectPrefab("RunningParticles"));
		mc.deathParticles1 = EngineHost.BuildAsset(() => EffectPrefab("DeathPuff"));
		mc.deathParticles2 = EngineHost.BuildAsset(() => EffectPrefab("DeathStars"));
		mc.boostParticles = EngineHost.BuildAsset(() => {
			GameObject boost = new GameObject("BoostParticles");
			boost.AddComponent<ParticleDeath>();
			EffectPrefab("Dots").transform.parent = boost.transform; //ForceBoost tints child 0's particles
			return boost;
		});
		mc.outOfScreenCursor = EngineHost.BuildAsset(() => {
			GameObject arrow = new GameObject("OOSArrow");
			arrow.AddComponent<SpriteRenderer>();
			arrow.AddComponent<LookAtPlayer>();
			arrow.AddComponent<ColoredObject>();
			return arrow;
		});
		return player;

		//a particle effect that removes itself after a second
		GameObject EffectPrefab(string name) {
			GameObject effect = new GameObject(name);
			effect.AddComponent<ParticleSystem>();
			effect.AddComponent<ParticleDeath>();
			return effect;
		}
	}

	// SaveManager makes one on every save, so it removes itself after a moment.
	static GameObject SaveIndicatorPrefab() {
		GameObject indicator = new GameObject("SaveIndicator");
		indicator.AddComponent<Suicide>().seconds = 2.0f;
		return indicator;
	}
}
