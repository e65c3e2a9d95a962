/*
 * Builds the game's objects in place of a loaded scene and records each clip and audio source it
 * makes in two name-keyed registries, which Program uses to resolve command words. The shown
 * controllers set their static Instance in their constructors, which AddComponent runs, so they
 * can be reached as soon as Build returns, before any frame.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's scene as the start and the tests build it: GameObjects with their components and inspector values.
/// </summary>
public static class Scene
{
    /// <summary>
    /// Keyed by clip name and filled only by Clip.
    /// </summary>
    public static readonly Dictionary<string, AudioClip> Clips = new Dictionary<string, AudioClip>();
    /// <summary>
    /// Keyed by the owning GameObject's name, so the keys are Rain, SoundPlayer, Accelerator and
    /// MusicPlayer.
    /// </summary>
    public static readonly Dictionary<string, AudioSource> Sources = new Dictionary<string, AudioSource>();

    public static void Build()
    {
        // Clearing first means a second Build leaves no lookups pointing at objects from the
        // previous build.
        Clips.Clear();
        Sources.Clear();

        SkinsController skins = new GameObject("Skins").AddComponent<SkinsController>();
        // Classic has an empty sku, so its purchase ids and achievement id all stay empty.
        skins.playerPrefabs.Add(Skin(0, "Classic", ""));
        skins.playerPrefabs.Add(Skin(1, "Racer", "skin_racer"));
        skins.playerPrefabs.Add(Skin(2, "Ninja", "skin_ninja"));

        GameObject weather = new GameObject("Rain");
        EnvController env = new GameObject("Environment").AddComponent<EnvController>();
        env.CurrentWeatherEffect = weather.AddComponent<WeatherEffect>();
        env.CurrentWeatherEffect.WeatherSound = Source(weather);

        Level level = new GameObject("Level1").AddComponent<Level>();
        level.MusicClip = Clip("level1_music");
        level.MenuMusicClip = Clip("level1_menu");
        level.MusicVisualizer = new GameObject("Level1Visualizer").AddComponent<MusicVisualizer>();

        GameObject game = new GameObject("Game");
        GameController gameController = game.AddComponent<GameController>();
        gameController.skinsController = skins;
        gameController.envController = env;
        // The spawner sits on the same Game object as the controller that refers to it.
        gameController.Spawn = game.AddComponent<LevelSpawner>();
        gameController.Spawn.CurrentLevel = level;
        gameController.DEV_MODE = true;
        game.AddComponent<BonusesController>();
        game.AddComponent<GameSession>();
        game.AddComponent<AdsController>();
        game.AddComponent<UIController>();
        game.AddComponent<GamecenterController>();

        SfxController sfx = new GameObject("Audio").AddComponent<SfxController>();
        sfx.SoundPlayer = Source(new GameObject("SoundPlayer"));
        sfx.AudioSrcAccelerator = Source(new GameObject("Accelerator"));
        sfx.MusicPlayer = Source(new GameObject("MusicPlayer"));
        sfx.ButtonClickClip = Clip("click");
        sfx.DeathSound = Clip("death");
        sfx.StartSound = Clip("start");
        sfx.PlayerMoveSounds = new AudioClip[] { Clip("move1"), Clip("move2") };
        sfx.AccelSound = Clip("accel");
        sfx.DeaccSound = Clip("deacc");
        sfx.FinishSound = Clip("finish");
        sfx.MenuMusicClip = Clip("menu_music");
        sfx.gloabalMusicVisualizer = new GameObject("GlobalVisualizer").AddComponent<MusicVisualizer>();

        PurchaseController store = new GameObject("Store").AddComponent<PurchaseController>();
        store.purchaseNOADSids = Ids("no_ads");
        store.purchaseSpecialOfferids = Ids("special_offer");
        store.purchaseSnailsids = Ids("snails_10");
        store.purchaseShieldsids = Ids("shields_10");
        store.purchaseSnailsBIGids = Ids("snails_45");
        store.purchaseShieldsBIGids = Ids("shields_45");

        new GameObject("Rate").AddComponent<RateTool>();
    }

    /// <summary>
    /// Skin(1, "Racer", "skin_racer") gives Label "RACER", Android id "skin_racer", iOS id
    /// "ios.skin_racer" and achievement "achievement_skin_racer".
    /// </summary>
    static Player Skin(int id, string name, string sku)
    {
        Player skin = new GameObject(name).AddComponent<Player>();
        skin.ID = id;
        skin.Label = name.ToUpper();
        skin.PurchaseIds = Ids(sku);
        skin.AchievementIds.AndroidAchievementID = sku == "" ? "" : "achievement_" + sku;
        return skin;
    }

    static SkinPurchaseIDs Ids(string sku)
    {
        // An empty sku stays empty on both platforms rather than becoming "ios.".
        return new SkinPurchaseIDs { AndroidPurchaseID = sku, IOSPurchaseID = sku == "" ? "" : "ios." + sku };
    }

    static AudioClip Clip(string name)
    {
        // The indexer assignment replaces a clip of the same name instead of throwing, and the new
        // clip is returned.
        return Clips[name] = new AudioClip(name);
    }

    static AudioSource Source(GameObject owner)
    {
        // Two owners with the same name would share one key; the later source wins.
        return Sources[owner.name] = owner.AddComponent<AudioSource>();
    }
}
