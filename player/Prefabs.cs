// The start (host) program: stands in for the game's prefabs, which Unity keeps as assets that are not in
// the repository. It registers those that need more than the engine's blank placeholder: the maps with
// their level bitmaps and backgrounds, the runners, key pads, items and the prefabs whose component
// needs set fields or child objects. Everything else comes from the blank placeholder.
using System;
using GoogleMobileAds.Api;
using UnityEngine;
using UnityEngine.UI;

namespace Player {
	static class Prefabs {
		static readonly Type[] sprite = { typeof(SpriteRenderer), typeof(Animator) };

		public static void Register() {
			// The eight backgrounds, each with its blocks (the metal cube a Block), item box, effects and sky.
			GameObject effect = Make("Prefab/Chip/EffectBlock0", typeof(EffectBlock));
			var envs = new GameObject[Map.envsPrefabs.Length];
			for (int i = 0; i < envs.Length; i++) {
				MapEnv env = Make("Prefab/MapEnv/" + Map.envsPrefabs[i], typeof(MapEnv)).GetComponent<MapEnv>();
				env.prefabFloor = Make("Floor");
				env.prefabFloorB = Make("FloorB");
				env.prefabBlock = Make("Block");
				env.prefabBlockB = Make("BlockB");
				env.prefabCube = Make("Cube");
				env.prefabCubeMetal = Make("CubeMetal", typeof(Block));
				env.prefabExBox = Make("ExBox", typeof(ExBox));
				env.prefabEffectBlock0 = env.prefabEffectBlock1 = env.prefabEffectBlock2 = effect;
				env.prefabSky = Make("Sky");
				env.prefabSkyLast = Make("SkyLast");
				env.musicID = -1;
				envs[i] = env.gameObject;
			}

			// Worlds 0 to 10, two areas each from the same two level bitmaps.
			var bitMaps = new[] { (TextAsset)Resources.Load("Level/Area0"), (TextAsset)Resources.Load("Level/Area1") };
			for (int world = 0; world <= 10; world++) {
				Map map = Make("Prefab/" + (world == 0 ? "Map0_Run" : "Map" + world), typeof(Map)).GetComponent<Map>();
				map.bitMaps = bitMaps;
				map.prefabMapEnv = envs[Math.Max(world - 1, 0) % envs.Length];
				map.viewRadius = 120;
			}

			// Runners start standing on the floor (two rows of 16 units, centred on 0 and 16).
			foreach (string runner in Runner.runnerPrefs) {
				Make("Prefab/" + runner, typeof(Runner)).transform.position = new Vector3(32, 32, 0);
			}

			// Key pads: the position is the point of the view they are fixed at.
			Pad("KeyPadLeft", -96);
			Pad("KeyPadRight", -64);
			Pad("KeyPadB", 64);
			Pad("KeyPadA", 96);

			foreach (string kind in new[] { "Coin", "Banana", "Berry", "Cherry", "Melon", "Candy", "MiniB", "Knife", "Laser", "Bomb" }) {
				Make("Prefab/Item" + kind, typeof(Item));
			}
			Make("Prefab/Object/WarpA", typeof(Warp));
			Make("Prefab/Object/WarpB", typeof(Warp));
			foreach (int bonus in new[] { 10, 20, 30, 50, 100 }) {
				Make("Prefab/BonusPop/BonusPop" + bonus, typeof(BonusPop));
			}
			Make("Prefab/InvadorB", typeof(Invador));
			Make("Prefab/NinjaKun", typeof(Ninja));
			Make("Prefab/SpikeHideMega", typeof(SpikeHide));
			Make("Prefab/Ads/AdMobBannerBottom", typeof(AdMobBanner)).GetComponent<AdMobBanner>().adPosition = AdPosition.Bottom;
			Make("Prefab/Ads/AdMobBannerBottomLeft", typeof(AdMobBanner)).GetComponent<AdMobBanner>().adPosition = AdPosition.BottomLeft;

			// Prefabs whose component needs its child objects.
			Gauge gauge = Make("Prefab/Gauge", typeof(Gauge)).GetComponent<Gauge>();
			gauge.GaugeValue = Child(gauge, "GaugeValue", typeof(SpriteRenderer));
			PoleCrash crash = Make("Prefab/PoleCrash", typeof(PoleCrash)).GetComponent<PoleCrash>();
			crash.pole = Child(crash, "pole", typeof(SpriteRenderer));
			crash.poleHead = Child(crash, "poleHead", typeof(SpriteRenderer));
			crash.poleFlagSpike = Child(crash, "poleFlagSpike", typeof(SpriteRenderer), typeof(PoleFlagSpike));
			PoleRunaway runaway = Make("Prefab/PoleRunaway", typeof(PoleRunaway)).GetComponent<PoleRunaway>();
			runaway.cube = Child(runaway, "cube", typeof(SpriteRenderer));
			runaway.legs = Child(runaway, "legs", typeof(SpriteRenderer), typeof(Animator));
			runaway.poleNode = Child(runaway, "poleNode", typeof(SpriteRenderer));
			WeaponLaser laser = Make("Prefab/WeaponLaser", typeof(MeshFilter), typeof(WeaponLaser)).GetComponent<WeaponLaser>();
			laser.effect = Child(laser, "effect", typeof(SpriteRenderer));
			PipeFlower flower = Make("Prefab/PipeFlower", typeof(PipeFlower)).GetComponent<PipeFlower>();
			flower.flowerObject = Child(flower, "flowerObject", typeof(SpriteRenderer));

			// A row of the stage lists: a button (OnTapPlay) with its texts and the creator button.
			GameObject row = EngineHost.NewPrefab("StageListItem");
			row.AddComponent<RectTransform>();
			row.AddComponent<Button>();
			StageListItem item = row.AddComponent<StageListItem>();
			item.caution = Child(item, "caution", typeof(Image)).GetComponent<Image>();
			item.name = Child(item, "name", typeof(Text)).GetComponent<Text>();
			item.info = Child(item, "info", typeof(Text)).GetComponent<Text>();
			item.clear = Child(item, "clear", typeof(Text)).GetComponent<Text>();
			item.btnCreator = Child(item, "btnCreator", typeof(Button)).GetComponent<Button>();
			item.btnCreator.gameObject.SetActive(false);
			EngineHost.Register("Prefab/UI/StageListItem", row);
		}

		// A prefab with a sprite, an animator and the components; registered when a path is given.
		static GameObject Make(string path, params Type[] types) {
			GameObject go = EngineHost.NewPrefab(path.Substring(path.LastIndexOf('/') + 1));
			foreach (Type type in sprite) {
				go.AddComponent(type);
			}
			foreach (Type type in types) {
				go.AddComponent(type);
			}
			if (path.Contains("/")) {
				EngineHost.Register(path, go);
			}
			return go;
		}

		static void Pad(string name, float x) {
			Make("Prefab/" + name, typeof(UISpriteButton)).transform.position = new Vector3(x, -56, 0);
		}

		static GameObject Child(Component parent, string name, params Type[] types) {
			GameObject go = EngineHost.NewPrefab(name);
			foreach (Type type in types) {
				go.AddComponent(type);
			}
			go.transform.SetParent(parent.transform, false);
			return go;
		}
	}
}
