// The flyer, as Unity's scene file and Resources folder would hold it: the "GameStart" scene (Flyer, GamePlayMain,
// the witch, the obstacle layers, the game UI, game over, tutorials, sounds) and the assets it loads by name:
// "Root" (story and endless-flyer nodes, dandelion groups), "Obstacles/11_Dandelion", the background transitions;
// and the level obstacles of the flyer nodes.
using System.Collections.Generic;
using System.Linq;
using StandIn;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using static Pusteblume.Example.Build;

namespace Pusteblume.Example
{
	public static partial class Scenes
	{
		/// <summary>
		/// Resources path of the dandelion prefab. RegisterGame registers it, and both Group and
		/// GamePlay load it by this same string, so all three must keep matching.
		/// </summary>
		const string DandelionPath = "Obstacles/11_Dandelion";
		/// <summary>
		/// Number of background stages per kind. It sets how many transition sprites RegisterGame
		/// registers and how many sprites Backgrounds hands to BackgroundController for each kind.
		/// </summary>
		const int BackgroundCount = 3;

		/// <summary>
		/// Registers the game scene and the resources it loads by name. All the lambdas share one
		/// GamePrefabs, so the scene and "Root" refer to the same prefab objects.
		/// </summary>
		static void RegisterGame()
		{
			// One cache for this registration. "Root" takes the level obstacles from it and the
			// scene takes the witch's effects, the follower and the background hill.
			var prefabs = new GamePrefabs();
			Host.RegisterScene("GameStart", () => GameStart(prefabs));
			Host.RegisterResource("Root", () => RootAsset(prefabs));
			Host.RegisterResource(DandelionPath, DandelionAsset);
			// BackgroundController loads "{kind}{i}transition{j}" for i < j among its sprites
			foreach (string kind in new[] { "Sky", "BG", "FG" })
			{
				// With BackgroundCount 3, the two loops give the pairs (1,2), (1,3) and (2,3).
				// That makes three resources per kind and nine in all, for example
				// "Backgrounds/FlyerTrans/Sky1transition2".
				for (int i = 1; i <= BackgroundCount; i++)
				{
					for (int j = i + 1; j <= BackgroundCount; j++)
					{
						// The name is built into a fresh local on each pass, so each lambda keeps
						// its own name and does not see a variable shared by the loop.
						string name = kind + i + "transition" + j;
						Host.RegisterResource("Backgrounds/FlyerTrans/" + name, () => BackgroundSprite(name, kind));
					}
				}
			}
		}

		/// <summary>
		/// Sizes a background sprite by its kind: the last argument is 15 for "Sky", 5 for "BG" and
		/// 3 for any other kind. The transition resources and Backgrounds' stage sprites both come
		/// through here, so they match.
		/// </summary>
		static Sprite BackgroundSprite(string name, string kind) => Host.Sprite(name, 20, kind == "Sky" ? 15 : kind == "BG" ? 5 : 3);

		// ---- assets ----

		/// <summary>The prefabs of one registration, each built once, when first needed.</summary>
		sealed class GamePrefabs
		{
			/// <summary>
			/// Prefabs already built, keyed by the name passed to the indexer.
			/// </summary>
			readonly Dictionary<string, GameObject> m_built = new Dictionary<string, GameObject>();

			/// <summary>
			/// Looks up the cache first. On a miss it builds the prefab through Host.Prefab, stores
			/// it and returns it, so asking for the same name twice returns the same object.
			/// </summary>
			public GameObject this[string name] => m_built.TryGetValue(name, out GameObject go) ? go : m_built[name] = Host.Prefab(() => Build(name));

			/// <summary>
			/// Maps a prefab name to its builder. A name with no case falls to the default and
			/// becomes a bare ParticleSystem object, so a misspelled name yields an effect object
			/// rather than an error.
			/// </summary>
			static GameObject Build(string name)
			{
				switch (name)
				{
					case "Stalagmite": return Obstacle<Stalagmite>(name, LayerType.Forground, 2, 4, 1f);
					case "Stalactite": return Obstacle<Stalactite>(name, LayerType.Forground, 2, 4, 1f);
					case "Mill": return Obstacle<Mill>(name, LayerType.Midground, 3, 6, 1.5f);
					// The bird is built like an obstacle. RootAsset uses it as the minion of every
					// flyer node instead of listing it among a level's obstacles.
					case "Bird": return Obstacle<ObstacleObject>(name, LayerType.Moving, 1, 1, 0.5f);
					case "Hill": return HillPrefab();
					case "Mirrow": return MirrowPrefab();
					case "PaperPlane": return PaperPlanePrefab();
					case "Lantern": return LanternPrefab();
					// untagged: the witch's collider skips it (it has a BoostTrigger) and dandelions pass it
					case "Boost": return BoostPad(Obstacle<ObstacleObject>(name, LayerType.Midground, 1, 1, 0.6f, "Untagged", ObjectClass.positive), 0.03f, 8f);
					case "People": return PeoplePrefab();
					case "Background": return Sprite(name, null, 20, 15).gameObject;
					case "BackgroundHill": return Sprite(name, null, 8, 3).gameObject; // scenery: BackgroundController scrolls it
					case "Follower": return FollowerPrefab();
					case "HeroLife": return Sprite("HeroLife", null, 0.6f, 0.6f).gameObject.With(go => go.Add<HeroLife>());
					case "DandelionVFX": return DandelionEffect();
					// Reached by the witch's "WindhairVFX" and "CrashVFX" requests, and by any
					// name not matched above.
					default: return Obj(name, null, typeof(ParticleSystem)); // WindhairVFX, CrashVFX
				}
			}
		}

		/// <summary>A level obstacle: its ObstacleObject kind, GamePlayObject, a sprite, a collider and a Rigidbody2D.</summary>
		static GameObject Obstacle<T>(string name, LayerType layer, float width, float height, float radius,
			string tag = "Obstacle", ObjectClass objectClass = ObjectClass.negative) where T : ObstacleObject
		{
			// Every obstacle gets the same GamePlayObject settings: Probability 10, MinDist 5.
			// Only its layer and object class differ, and the class is negative unless the caller
			// passes another.
			GameObject go = Obj(name);
			go.Add<T>();
			go.Add<GamePlayObject>("ObjectClass", objectClass, "Probability", 10, "Layer", layer, "MinDist", 5f);
			Sprite(name + "Image", go, width, height);
			// The collider takes the obstacle's tag, "Obstacle" by default. Callers pass "Hill",
			// "Mirrow", "PaperPlane" or "Untagged" so that the witch and the dandelions tell those
			// apart.
			Collider(go, radius, tag, true);
			return go;
		}

		/// <summary>A BoostTrigger with its humming sound (faded in by the trigger) and its collider.</summary>
		static GameObject BoostPad(GameObject go, float upwards, float forwards)
		{
			// The hum starts at volume 0, so the pad is silent until its trigger raises the
			// volume.
			Audio(go, "BoostHum", 2, true).volume = 0;
			go.Add<BoostTrigger>("upwardsBoost", upwards, "forwardsBoost", forwards);
			// The pad's collider reuses the tag its GameObject already has. A boost child of the
			// hill therefore keeps the tag its own object was made with, not the hill's "Hill".
			Collider(go, 0.6f, go.tag, false);
			return go;
		}

		static GameObject HillPrefab()
		{
			// WitchCollider: a "Hill" with a BoostTrigger child lifts the witch instead of hitting her
			GameObject hill = Obstacle<Hill>("Hill", LayerType.Forground, 6, 3, 1.5f, "Hill");
			// Gives the Hill component its hill effect of 0.3.
			Set(hill.GetComponent<Hill>(), "hillEffect", 0.3f);
			// The boost sits 1.5 units above the hill's centre and pushes only upwards (0.05 up, 0
			// forwards), unlike the "Boost" pad, which gives 0.03 up and 8 forwards.
			BoostPad(Obj("HillBoost", hill).At(0, 1.5f), 0.05f, 0f);
			return hill;
		}

		static GameObject MirrowPrefab()
		{
			// tagged "Mirrow": dandelions pass it (BlowballCollider)
			GameObject mirrow = Obstacle<Mirrow>("Mirrow", LayerType.Forground, 2, 5, 1.2f, "Mirrow");
			// The clothe animation lives on its own child object, and the Mirrow component holds
			// the Animation that Animated returns.
			Set(mirrow.GetComponent<Mirrow>(), "m_clotheAnim", Animated(Obj("Clothe", mirrow), "5_SpriteFadeIn", 1f));
			return mirrow;
		}

		static GameObject PaperPlanePrefab()
		{
			// the plane flies by its animation and is destroyed when it ends; dandelions pass it
			GameObject plane = Obstacle<PaperPlaneObject>("PaperPlane", LayerType.Forground, 1.5f, 1, 0.6f, "PaperPlane");
			// The flight clip runs 4 units of time, on a child of the plane.
			Animated(Obj("Flight", plane), "PaperPlaneFly", 4f);
			return plane;
		}

		static GameObject LanternPrefab()
		{
			// a flying lantern: its glow goes when the witch hits it; a dandelion hitting its flame destroys it
			GameObject lantern = Obstacle<ObstacleObject>("Lantern", LayerType.Moving, 1.5f, 2, 0.8f);
			// The glow and sparks are sprites on the lantern itself. EnablePositivSubObjects
			// receives both in one list.
			var glow = new List<GameObject> { Sprite("Glow", lantern, 2, 2).gameObject, Sprite("Sparks", lantern, 1, 1).gameObject };
			lantern.Add<EnablePositivSubObjects>("m_PositivObjects", glow);
			GameObject flame = Obj("Flame", lantern).At(0, 1.2f);
			// The flame links back to its lantern through ParentLinker, so a hit on the flame's
			// collider can reach the lantern object.
			flame.Add<ParentLinker>("m_Parent", lantern);
			// The flame's collider carries the tag "Lantern", while the lantern's own collider
			// keeps the default "Obstacle" tag.
			Collider(flame, 0.4f, "Lantern", false);
			return lantern;
		}

		static GameObject PeoplePrefab()
		{
			// People reuse the Stalagmite kind, then narrow its vertical range to between -4.5 and
			// -3.5.
			GameObject people = Obstacle<Stalagmite>("People", LayerType.Forground, 3, 3, 1.2f);
			Set(people.GetComponent<Stalagmite>(), "m_yMin", -4.5f);
			Set(people.GetComponent<Stalagmite>(), "m_yMax", -3.5f);
			people.Add<People>("m_helmAnim", Animated(Obj("Helm", people), "14_FadeInOut", 1f));
			return people;
		}

		static GameObject FollowerPrefab()
		{
			GameObject follower = Obj("Follower");
			GameObject first = Sprite("FirstState", follower, 0.6f, 0.6f).gameObject;
			// The second state starts inactive and the first active, so a new follower shows its
			// first state.
			GameObject second = Sprite("SecondState", follower, 0.6f, 0.6f).gameObject.Inactive();
			follower.Add<Follower>("m_firstState", first, "m_secState", second);
			return follower;
		}

		static GameObject DandelionEffect()
		{
			GameObject effect = Obj("DandelionVFX");
			// Stars and flowers are separate particle systems, and EffectScaler holds each of
			// them.
			effect.Add<EffectScaler>("m_Stars", Obj("Stars", effect).Add<ParticleSystem>(), "m_Flowers", Obj("Flowers", effect).Add<ParticleSystem>());
			return effect;
		}

		static GameObject DandelionAsset()
		{
			GameObject dandelion = Obj("11_Dandelion");
			// The star dust starts inactive, and Dandelion receives it.
			GameObject starDust = Obj("StarDust", dandelion, typeof(ParticleSystem)).Inactive();
			Sprite("Blowball", dandelion, 1, 1);
			dandelion.Add<RemoveGlow>("m_Glow", Sprite("Glow", dandelion, 1.4f, 1.4f).gameObject);
			dandelion.Add<Dandelion>("m_starDust", starDust);
			dandelion.Add<BlowballCollider>();
			Collider(dandelion, 0.5f, "Dandelion", false); // no Rigidbody2D: dandelions never meet each other
			return dandelion;
		}

		/// <summary>A group prefab: copies of the dandelion at these places.</summary>
		static GameObject Group(string name, params Vector2[] places)
		{
			GameObject group = Obj(name);
			// Loads the dandelion registered in RegisterGame, so building "Root" needs that
			// resource.
			GameObject dandelion = Resources.Load<GameObject>(DandelionPath);
			for (int i = 0; i < places.Length; i++)
			{
				// One copy per place, named Dandelion1, Dandelion2, … in the order the places are
				// given.
				GameObject copy = Object.Instantiate(dandelion);
				copy.name = "Dandelion" + (i + 1);
				// Parenting with worldPositionStays false, so the place given becomes the copy's
				// position relative to the group.
				copy.transform.SetParent(group.transform, false);
				copy.transform.localPosition = places[i];
			}
			return group;
		}

		/// <summary>
		/// Row r holds r+1 dandelions, so there are rows·(rows+1)/2 in all. For Triangle(2), row 0
		/// gives (-1.1, 0) and row 1 gives (0, -0.6) and (0, 0.6). The rows step 1.1 in x and each
		/// row is centred on y = 0.
		/// </summary>
		static Vector2[] Triangle(int rows) =>
			Enumerable.Range(0, rows).SelectMany(r => Enumerable.Range(0, r + 1).Select(j => new Vector2(1.1f * (r - rows / 2f), 1.2f * (j - r / 2f)))).ToArray();

		/// <summary>
		/// A vertical line centred on 0 with spacing 1.2. Column(3) gives y = -1.2, 0, 1.2 and
		/// Column(2) gives -0.6, 0.6.
		/// </summary>
		static Vector2[] Column(int count) => Enumerable.Range(0, count).Select(i => new Vector2(0, 1.2f * (i - (count - 1) / 2f))).ToArray();

		/// <summary>
		/// Points spaced evenly on a circle of radius 1.6. Ring(8) steps 45°, starting at (1.6, 0).
		/// </summary>
		static Vector2[] Ring(int count) =>
			Enumerable.Range(0, count).Select(i => new Vector2(1.6f * (float)System.Math.Cos(i * 2 * System.Math.PI / count), 1.6f * (float)System.Math.Sin(i * 2 * System.Math.PI / count))).ToArray();

		static GameObject RootAsset(GamePrefabs p)
		{
			GameObject root = Obj("Root");
			Camera preloadCamera = Obj("PreloadCamera", root).Add<Camera>();
			// The one minion shared by every flyer node.
			GamePlayObject bird = p["Bird"].GetComponent<GamePlayObject>();

			// minions come every SpwanRateForMinions of game distance (about 3 per unit of screen), in the endless flyer
			// times Root.SpawnRate (2, falling to 1 as points are collected)
			StoryNode Level(string name, AudioClip song, params string[] obstacles) => new StoryNode
			{
				StoryNodeType = StoryNodeType.Flyer,
				EBookSceneName = name,
				GamePlayObjects = obstacles.Select(o => p[o].GetComponent<GamePlayObject>()).ToList(),
				Minions = new List<GamePlayObject> { bird },
				SpwanRateForMinions = name.StartsWith("Endless") ? 30 : 40,
				StartSpeed = 17,
				BackgroundPrefab = p["Background"],
				difficalty = 1,
				FlyerSong = song,
			};
			// Every level song is a 120-length clip named by number. Levels given null have no
			// song of their own.
			AudioClip Song(int n) => Host.Clip("FlyerSong" + n, 120);

			// Six story levels. The level order here is the order in which they join the story
			// after their chapters.
			StoryNode[] levels =
			{
				Level("Flyer1", null, "Stalagmite", "Stalactite", "Boost"),
				Level("Flyer2", Song(2), "Mill", "Hill", "Lantern", "Boost"),
				Level("Flyer3", null, "Stalagmite", "Stalactite", "Mill"),
				Level("Flyer4", Song(4), "Mirrow", "PaperPlane", "Stalagmite", "Boost"),
				Level("Flyer5", null, "Hill", "Mill", "Lantern", "Boost"),
				Level("Flyer6", Song(6), "People", "Hill", "Lantern", "Boost"),
			};
			var story = new List<StoryNode>();
			var ebook = new List<StoryNode>();
			// Builds the story as alternating nodes: Chapter1, Flyer1, Chapter2, Flyer2, …, ending
			// with Flyer6, which makes 12 nodes. The ebook list holds only the six chapter nodes.
			for (int c = 1; c <= levels.Length; c++)
			{
				var chapter = new StoryNode { StoryNodeType = StoryNodeType.EBook, EBookSceneName = "Chapter" + c };
				ebook.Add(chapter);
				story.Add(chapter);
				story.Add(levels[c - 1]);
			}
			// The endless-flyer levels take the spawn rate of 30, because their names start with
			// "Endless".
			var endless = new List<StoryNode>
			{
				Level("Endless1", null, "Stalagmite", "Stalactite", "Mill", "Boost"),
				Level("Endless2", Song(7), "Mirrow", "PaperPlane", "Lantern", "Boost"),
				Level("Endless3", null, "Hill", "People", "Mill", "Lantern", "Boost"),
			};

			// The seven dandelion groups hold 3, 6 and 10 (triangles), 8 (circle), and 2, 3 and 4
			// (lines) dandelions.
			root.Add<Root>("m_storyNodes", story, "m_endlessFlyer", endless, "m_ebook", ebook, "m_preloadCamera", preloadCamera,
				"triangleS", Group("triangleS", Triangle(2)), "triangleM", Group("triangleM", Triangle(3)), "triangleL", Group("triangleL", Triangle(4)),
				"circle", Group("circle", Ring(8)),
				"lineS", Group("lineS", Column(2)), "lineM", Group("lineM", Column(3)), "lineL", Group("lineL", Column(4)));
			return root;
		}

		// ---- the scene ----

		static void GameStart(GamePrefabs p)
		{
			// Builds the scene's objects. Flyer, the game-over UI, the tutorial UI, the streak
			// container and the sound manager are separate top-level objects.
			GameObject root = Obj("Flyer");
			Flyer flyer = root.Add<Flyer>();
			GameObject main = Obj("GamePlayMain", root).Inactive(); // Flyer.StartGame activates it
			GameObject eventSystem = Obj("EventSystem", root, typeof(EventSystem)).Inactive();
			// The camera sits at z = -10, looking towards the objects at z = 0, and starts
			// inactive with the rest of the game.
			GameObject cameraObject = Obj("MainCamera", root).At(0, -1.3f, -10).Inactive();
			Camera camera = cameraObject.Add<Camera>();
			Animated(cameraObject, "CameraShake", 0.5f);
			cameraObject.Add<CameraShake>();
			// GameUI hands back the pulse animation and the progress bar that the witch and the
			// backgrounds need, and the two lists of five life marks.
			GameObject gameUI = GameUI(root, out Animation pulse, out GameObject progress, out List<GameObject> lifes, out List<GameObject> empty);
			// The fader is a 40 by 30 black sprite. It is sized so that it covers the camera's
			// view.
			SpriteRenderer fade = Sprite("SceneFader", root, 40, 30);
			fade.color = Color.black;
			// SceneFadeInOut is built with StartClear set to true.
			SceneFadeInOut fader = fade.gameObject.Add<SceneFadeInOut>("StartClear", true);
			Set(flyer, "m_GamePlayMain", main);
			Set(flyer, "m_EventSystem", eventSystem);
			Set(flyer, "m_MainCamera", cameraObject);
			Set(flyer, "m_GameUI", gameUI);
			Set(flyer, "m_SceneFader", fader);
			Set(flyer, "m_lifeCounter", lifes);
			Set(flyer, "m_lifeEmpty", empty);
			// The flyer allows at most 5 lives and starts with 3. GameUI makes exactly five life
			// marks and five empty marks to match the maximum.
			Set(flyer, "m_MaxLifes", 5);
			Set(flyer, "m_StartLifes", 3);
			GamePlay(main, p, camera, pulse, progress);

			// These parts stand outside GamePlayMain, so they exist while it is inactive.
			GameOverScreen();
			TutorialScreen();
			Obj("StreakContainer").Add<StreakContainer>();
			Sounds();
		}

		/// <summary>GamePlayMain and what runs only while it does: the witch, the layers, the backgrounds.</summary>
		static void GamePlay(GameObject main, GamePrefabs p, Camera camera, Animation pulse, GameObject progress)
		{
			AudioSource song = Audio(Obj("FlyerSong", main), "FlyerLoop", 60, true);
			AudioSource sfx = Obj("FlyerSFX", main).AddComponent<AudioSource>();
			ParticleSystem curtain = Obj("Blowballs", main).Add<ParticleSystem>();
			GamePlayMain gamePlay = main.Add<GamePlayMain>();
			// Both tutorial buttons resume play through the same GamePlayMain method and start
			// hidden.
			Button tutorial1 = Button("Tutorial1", main, gamePlay.StartFromPause);
			Button tutorial2 = Button("Tutorial2", main, gamePlay.StartFromPause);
			tutorial1.gameObject.SetActive(false);
			tutorial2.gameObject.SetActive(false);
			GameObject witch = Witch(main, p, camera, pulse);

			// Each layer steers its dandelions towards the witch at speed factor 1. Only the
			// moving layer also moves on y.
			ObstacleLayer Layer(string name, bool moveY) =>
				Obj(name, main).Add<ObstacleLayer>("m_dandelionTarget", witch.transform, "m_layerSpeedFactor", 1f, "m_moveY", moveY);
			// The layers are filled from the obstacles' LayerType: Moving, Forground and
			// Midground.
			Set(gamePlay, "m_movingLayer", Layer("MovingLayer", true));
			Set(gamePlay, "m_foreground", Layer("Foreground", false));
			Set(gamePlay, "m_midground", Layer("Midground", false));
			Set(gamePlay, "m_tutorial1", tutorial1);
			Set(gamePlay, "m_tutorial2", tutorial2);
			Set(gamePlay, "m_dandelion", Resources.Load<GameObject>(DandelionPath));
			Set(gamePlay, "m_blowballsCurtain", curtain);
			Set(gamePlay, "m_flyerSong", song);
			Set(gamePlay, "m_flyerSFX", sfx);
			Set(gamePlay, "flyerIntroClip", Host.Clip("FlyerIntro", 15));
			Set(gamePlay, "flyerLoopClip", Host.Clip("FlyerLoop", 60));
			Set(gamePlay, "flyerEndClip", Host.Clip("FlyerEnd", 4));

			// Backgrounds get the progress bar from GameUI, so GameUI must be built before
			// GamePlay.
			Obj("ScrollingBackground", main).Add<ScrollingBackground>();
			Backgrounds(main, p, progress);

			// a column of sensors just behind the witch: every dandelion she misses passes it
			GameObject destroyer = Obj("DandelionDestroyer", main).At(-3.13f, 0);
			// The Rigidbody2D sits on the parent, so the fifteen child sensors act together as one
			// body.
			destroyer.Add<Rigidbody2D>();
			// One sensor per unit from y = -7 to 7, which makes 15 in all at x = -3.13, just
			// behind the witch at x = -2.
			for (int y = -7; y <= 7; y++)
			{
				Collider(Obj("Sensor", destroyer).At(0, y), 0.5f, "Untagged", false);
			}
			destroyer.Add<DandelionDestroyer>("m_hero", witch);
			// Pausing mutes both the song and the sound-effects source.
			Obj("PauseAudio", main).Add<PauseAudio>("m_audioSource", new List<AudioSource> { song, sfx });
		}

		static GameObject Witch(GameObject parent, GamePrefabs p, Camera camera, Animation pulse)
		{
			// The witch starts at (-2, -0.5) inside GamePlayMain.
			GameObject witch = Obj("Witch", parent).At(-2, -0.5f);
			// the first Animation below the witch: WitchController plays its clips and follows it
			GameObject animated = Obj("WitchAnim", witch);
			Animation anim = Animated(animated, "Hero_Looping_Swipe", 1.2f, "Hero_Looping_SwipeSlow", 1.2f, "Hero_Looping_Big", 1.2f,
				"Hero_Triumph", 2f, "Hero_Triumph_NoScale", 2f, "Hero_Invulnerable", 1f, "Hero_StopInvulnerable", 1f, "Hero_Reset_Position", 1f);
			Transform image = Sprite("PlayerImage", animated, 2, 2).transform;
			// The image is a 2 by 2 sprite scaled to 0.6, so it is drawn at 1.2 units.
			image.localScale = new Vector3(0.6f, 0.6f, 1);
			// The invulnerability effect starts off, and WitchController receives it as
			// m_InviolableVFX.
			GameObject invulnerable = Obj("InviolableVFX", witch, typeof(ParticleSystem)).Inactive();
			Obj("SmokeTrail", witch, typeof(LineRenderer)).Add<SmokeTrailRenderer>();
			CircleCollider2D collider = Collider(witch, 0.5f, "Hero", true);
			WitchCollider witchCollider = witch.Add<WitchCollider>("m_DandelionVFX", p["DandelionVFX"], "m_WindhairVFX", p["WindhairVFX"],
				"m_CrashVFX", p["CrashVFX"], "m_pointsCounterAnim", pulse, "m_perfectStreakSound", Audio(witch, "PerfectStreak", 2));
			witch.Add<WitchController>("m_mainCamera", camera, "m_anim", anim, "m_InviolableVFX", invulnerable, "PlayerImage", image,
				"PlayerCol", collider, "m_followerPrefab", p["Follower"].GetComponent<Follower>(),
				"m_lifePrefab", p["HeroLife"].GetComponent<HeroLife>(), "m_witchCollider", witchCollider);
			return witch;
		}

		static void Backgrounds(GameObject main, GamePrefabs p, GameObject progress)
		{
			GameObject backgrounds = Obj("BackgroundController", main);
			// Three stage sprites per kind, "Sky1" to "Sky3" and so on, sized by the same
			// BackgroundSprite rule as the transitions.
			Sprite[] Sprites(string kind) => Enumerable.Range(1, BackgroundCount).Select(i => BackgroundSprite(kind + i, kind)).ToArray();
			// Each part is an empty renderer, and BackgroundController assigns its sprite.
			GameObject Part(string name) => Obj(name, backgrounds).With(go => go.Add<SpriteRenderer>());
			backgrounds.Add<BackgroundController>("Sky1", Part("Sky1"), "Sky2", Part("Sky2"), "Bg1", Part("Bg1"), "Bg2", Part("Bg2"),
				"Fg1", Part("Fg1"), "Fg2", Part("Fg2"), "progressParent", progress, "HillPrefab", p["BackgroundHill"],
				"backgrounds", Sprites("Sky"), "midgrounds", Sprites("BG"), "foregrounds", Sprites("FG"));
		}

		/// <summary>The game UI (shown from the first touch): points bar and mills, the endless flyer's count, the lives.</summary>
		static GameObject GameUI(GameObject parent, out Animation pulse, out GameObject progress, out List<GameObject> lifes, out List<GameObject> empty)
		{
			// The whole game UI starts inactive.
			GameObject ui = Obj("GameUI", parent, typeof(Canvas)).Inactive();
			GameObject counter = UI("PointsCounter", ui);
			// This pulse is the animation the witch's collider later receives as
			// m_pointsCounterAnim.
			pulse = Animated(counter, "New_Pulse_Bar", 0.5f);
			progress = UI("Progress", counter); // the story's bar; BackgroundController hides it in the endless flyer
			Image bar = Image("PointBar", progress);
			// The points bar starts empty.
			bar.fillAmount = 0;
			GameObject flowerCount = UI("FlowerCount", counter);
			GameObject lifeMarks = UI("Lifes", ui);
			// Five hearts and five empty marks, one pair for each of the flyer's possible lives.
			lifes = Enumerable.Range(1, 5).Select(i => Text("Life" + i, lifeMarks, "♥").gameObject).ToList();
			empty = Enumerable.Range(1, 5).Select(i => Image("LifeEmpty" + i, lifeMarks).gameObject).ToList();
			ui.Add<Counter>("m_counterText", Text("Points", flowerCount), "m_flowerCount", flowerCount, "m_pointBar", bar,
				"m_TextPopup", UI("TextPopup", ui).Inactive(), "m_positiv", UI("Positiv", ui).Inactive(), "m_anker", UI("Anker", ui),
				"firstMill", Image("Mill1", progress).gameObject, "secondMill", Image("Mill2", progress).gameObject,
				"thirdMill", Image("Mill3", progress).gameObject);
			return ui;
		}

		/// <summary>
		/// Deactivates a component's object and returns the component, so a control can be built
		/// and hidden in one expression.
		/// </summary>
		static T Off<T>(T component) where T : Component
		{
			component.gameObject.SetActive(false);
			return component;
		}

		/// <summary>
		/// An input field whose text and "..." placeholder are its own children.
		/// </summary>
		static InputField Field(string name, GameObject parent)
		{
			GameObject go = UI(name, parent);
			return go.Add<InputField>("m_textComponent", Text("Text", go), "m_placeholder", Text("Placeholder", go, "..."));
		}

		/// <summary>Game over: "your flight is over", then the 20 best scores with the new one placed; OK, back, replay, global.</summary>
		static void GameOverScreen()
		{
			GameObject root = Obj("GameOverUI", null, typeof(Canvas));
			GameOverUI ui = root.AddComponent<GameOverUI>();
			GameObject gameOver = UI("GameOver", root).Inactive();
			GameObject highscore = UI("Highscore", root).Inactive();
			Image transition = Off(Image("Transition", root));
			Text flightIsOver = Text("FlightIsOver", transition.gameObject);
			Image background = Off(Image("HighscoreBG", root));
			Image list = Image("ScoreList", background.gameObject);
			GameObject view = UI("ScrollView", list.gameObject).Inactive();
			((RectTransform)view.transform).sizeDelta = new Vector2(8, 5);
			GameObject content = UI("Content", view);
			((RectTransform)content.transform).sizeDelta = new Vector2(8, 20);
			// The content is 20 units tall against a view of 5, so the list scrolls.
			ScrollRect scroll = view.Add<ScrollRect>("m_content", (RectTransform)content.transform);
			// one row a unit, the first at the top of the view: five show at a time
			InputField[] names = Enumerable.Range(1, 20).Select(i => Field("Name" + i, content).With(f => f.gameObject.At(-1.5f, 3 - i))).ToArray();
			// Scores line up with the names: both are at y = 3 - i, from 2 down to -17.
			Text[] scores = Enumerable.Range(1, 20).Select(i => Text("Score" + i, content).With(t => t.gameObject.At(2.5f, 3 - i))).ToArray();
			Slider slider = Off(UI("Slider", list.gameObject).Add<Slider>());
			// The slider's value is ignored, and GameOverUI reads what it needs when called.
			slider.onValueChanged.AddListener(value => ui.OnSliderChange());
			Set(ui, "m_GameOver", gameOver);
			Set(ui, "m_Highscore", highscore);
			Set(ui, "m_HighscoreName", Field("HighscoreName", highscore));
			Set(ui, "transitionImage", transition);
			Set(ui, "highscoreBG", background);
			Set(ui, "scrollRect", scroll);
			Set(ui, "vertSlider", slider);
			Set(ui, "names", names);
			Set(ui, "scores", scores);
			// OK saves the entered name by calling SaveName with true.
			Set(ui, "okButton", Button("OK", background.gameObject, () => ui.SaveName(true)));
			Set(ui, "backButton", Button("Back", background.gameObject, ui.OnBackPress));
			Set(ui, "replayButton", Button("Replay", background.gameObject, ui.OnRestartPress));
			Set(ui, "globalButton", Button("GameOverGlobal", background.gameObject, ui.OnGlobalPress));
			Set(ui, "darkener", Off(Image("Darkener", background.gameObject)));
			Set(ui, "darkenerMask", Off(Image("DarkenerMask", background.gameObject)));
			Set(ui, "flightIsOver", flightIsOver);
			Set(ui, "yourName", Off(Text("YourName", list.gameObject)));
			Set(ui, "yourScore", Off(Text("YourScore", list.gameObject)));
			Set(ui, "scoreListBg", list);
		}

		/// <summary>One panel per Tutorial, in the enum's order, each with its hint and a continue button.</summary>
		static void TutorialScreen()
		{
			GameObject root = Obj("TutorialUI", null, typeof(Canvas));
			TutorialUIController controller = root.AddComponent<TutorialUIController>();
			string[] hints =
			{
				"Hold the screen and the witch flies up; let go and she sinks. Fly through the dandelions!",
				"Swipe left and the witch slows down for a moment.",
				"Swipe right and the witch flies a looping.",
				"You have three lives. Every 100 dandelions bring one more.",
				"Watch out for obstacles: each one you hit costs you dandelions, or a life.",
				"Fly into a boost and it pushes you ahead!",
			};
			// Each panel is named after the Tutorial enum value of its index. If the enum has
			// fewer than six members, the name becomes the bare number.
			var panels = new List<GameObject>();
			for (int i = 0; i < hints.Length; i++)
			{
				// Panels start hidden, and the controller receives them in hint order.
				GameObject panel = UI(((Tutorial)i) + "Panel", root).Inactive();
				Text("Tutorial", panel, hints[i]);
				Button("Continue", panel, controller.ContinuePressed);
				panels.Add(panel);
			}
			Set(controller, "m_panels", panels);
		}

		static void Sounds()
		{
			GameObject root = Obj("SoundManager");
			AudioSource Source(string name) => Obj(name, root).AddComponent<AudioSource>();
			// The three audio sources separate general effects, success sounds and invulnerability
			// sounds, and the clips are passed alongside them.
			root.Add<SoundManager>("m_effects", Source("Effects"), "m_success", Source("Success"), "m_invulnerability", Source("Invulnerability"),
				"m_obstacleClip", Host.Clip("Obstacle", 1), "m_successClip", Host.Clip("Success", 1.5f), "m_streakClip", Host.Clip("Streak", 0.5f),
				"m_dandelionClip", Host.Clip("Dandelion", 0.5f), "m_boostClip", Host.Clip("Boost", 1), "m_loopingClip", Host.Clip("Looping", 1),
				"m_invulnerabilityStart", Host.Clip("InvulnerabilityStart", 1), "m_invulnerabilityLoop", Host.Clip("InvulnerabilityLoop", 2),
				"m_invulnerabilityEnd", Host.Clip("InvulnerabilityEnd", 1));
		}
	}
}
