// The game's six scenes built in code, as loading the Unity scenes would: their objects, components,
// the values the editor holds (all of them in Values below) and every UnityEvent and event asset wired as
// the game's code implies. It builds, wires and sets values only; the game's logic stays in src/.
using System;
using System.Collections.Generic;
using System.Reflection;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Audio;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.Rendering.Universal;
using UnityEngine.UI;
using V = Scenes.Values;

public static class Scenes
{
    /// <summary>One attack clip: its state, length (s), when its hitbox is on (normalized time), the damage,
    /// and the hitbox (centre x in front of the body, width, height; world units). Strong: StrongAttack.</summary>
    public record struct Move(string State, float Length, float From, float To, int Damage, float X, float W, float H, bool Strong = false);

    /// <summary>Everything the editor would hold, in one place. World units; the ground's top is y = 0.</summary>
    public static class Values
    {
        // Layers of the project settings (the collision matrix is set in Register).
        public const int Ground = 6, Sensor = 7, Bounce = 8, Outside = 9, Feet = 10, Hitbox = 11, Player = 12;

        // Level: boxes by centre and size; the ground runs from -800 to 800, an Outside trigger zone beyond ±700.
        public static readonly Vector2 GroundAt = new Vector2(0, -50), GroundSize = new Vector2(1600, 100), BounceAt = new Vector2(0, 250), BounceSize = new Vector2(2000, 900);
        public const float OutsideFrom = 700, OutsideWidth = 500, OutsideHeight = 1000;
        public static readonly Vector3 PlayerStart = new Vector3(-150, 35), EnemyStart = new Vector3(150, 35);

        // Bodies: a box around the transform (offset x -1, as the code restores it), feet below that keep
        // the body on the ground while the box is off or raised, and the ground and wall checks.
        public static readonly Vector2 BodySize = new Vector2(30, 70), BodyOffset = new Vector2(-1, 0);
        public static readonly Vector2 FeetAt = new Vector2(0, -30), FeetSize = new Vector2(20, 10);
        public static readonly Vector2 CheckBottom = new Vector2(0, -35), CheckLeft = new Vector2(-18, 0), CheckRight = new Vector2(18, 0);
        public const float Mass = 1, GravityScale = 25, CheckRadius = 3;
        public const float Invulnerable = 0.5f, FrozeTime = 3, ParryTime = 5;              // Data
        public const float FadeTime = 0.2f, RestoreFadeTime = 0.3f, MinAlpha = 0.3f;       // AlphaController

        // Player (Character): a jump lasts about 1 s (2 * 125 / (9.81 * 25)).
        public const float PlayerHealth = 100, WalkSpeed = 60, RunSpeed = 120, JumpForce = 125, EvadeForce = 120, AppelForce = 100, HurtForce = 60;
        // Enemy (WuKong2): runs from 100 units, walks from 80, backs off within 50, combos under 80.
        public const float EnemyHealth = 300, EnemyWalk = 50, EnemyRun = 100, EnemyHurtForce = 40, EnemyEvadeForce = 80, EnemyAppelForce = 60;
        // It sees the player's body in front of it across the whole ground.
        public static readonly Vector2 EnemyCheckSize = new Vector2(60, 70);
        public const float EnemyCheckDistance = 1400;
        public const int EnemyAttackLayer = 1 << Player;

        // Sensors and spells as (centre x, width, height); the ding mark shows this far above the frozen one.
        public static readonly Vector3 ParryBox = new Vector3(20, 40, 70), DodgeSensor = new Vector3(0, 70, 80),
            DingBox = new Vector3(60, 120, 80), StoneBox = new Vector3(0, 50, 80), DingOffset = new Vector3(0, 60, 0);

        // Clip lengths (s) and timings (normalized): the evade sensor and counter's parry collider are on
        // from 0 to SensorTo / ParryTo, a guard's from 0 to GuardParryTo; BodyBack is when clips turn the
        // body box back on or send BackToNormal / EndChange / AttackFinish / CameraZoomOut.
        public const float IdleClip = 1, HurtClip = 0.4f, DeathClip = 1.5f, DeathEvent = 0.99f, EvadeClip = 0.5f, PerfectDodgeClip = 1f,
            AppelClip = 0.6f, DingClip = 0.8f, StoneClip = 1.2f, EnemyEvadeClip = 0.5f, EnemyAppelClip = 0.6f;
        public const float SensorTo = 0.7f, ParryTo = 0.7f, GuardParryTo = 0.4f, DingFrom = 0.3f, DingTo = 0.6f,
            StoneFrom = 0.05f, StoneTo = 0.85f, BodyBack = 0.9f, EnemyAttackEnd = 0.95f;

        // heavyAttack is NormalSlash; heavyAttack, stand, jab and slashGuard2 are the multiplied hitboxes.
        public static readonly Move[] PlayerMoves =
        {
            new("slash", 1.0f, 0.40f, 0.65f, 40, 50, 90, 80, true), new("heavyAttack", 0.5f, 0.30f, 0.60f, 5, 40, 60, 60),
            new("heavyAttack2", 1.0f, 0.45f, 0.70f, 45, 50, 90, 80, true), new("heavyAttack3", 1.0f, 0.45f, 0.70f, 40, 55, 100, 50, true),
            new("stand", 0.6f, 0.35f, 0.65f, 6, 40, 60, 70), new("jab", 0.4f, 0.30f, 0.60f, 4, 45, 70, 40),
            new("instantJab", 0.5f, 0.20f, 0.60f, 30, 45, 70, 40), new("instantStand", 0.5f, 0.20f, 0.60f, 30, 40, 60, 70),
            new("flower", 0.6f, 0.25f, 0.70f, 8, 35, 70, 60),
        };
        public static readonly Move[] PlayerGuards =
        {
            new("slashGuard1", 0.6f, 0.45f, 0.75f, 12, 40, 60, 60), new("slashGuard2", 0.6f, 0.30f, 0.60f, 10, 40, 60, 60),
            new("standGuard1", 0.6f, 0.45f, 0.75f, 12, 40, 60, 70), new("standGuard2", 0.6f, 0.30f, 0.60f, 15, 40, 60, 70),
            new("jabGuard2", 0.5f, 0.35f, 0.70f, 15, 45, 70, 40),
        };
        public static readonly Move[] EnemyMoves =
        {
            new("slash", 1.0f, 0.40f, 0.65f, 20, 50, 90, 80, true), new("stand", 0.8f, 0.35f, 0.60f, 12, 45, 70, 70),
            new("jab", 0.6f, 0.30f, 0.55f, 8, 50, 80, 40), new("heavyAttack2", 1.2f, 0.45f, 0.70f, 25, 50, 90, 80, true),
            new("heavyAttack3", 1.2f, 0.45f, 0.70f, 25, 55, 100, 50, true), new("normalSlash", 0.7f, 0.35f, 0.60f, 10, 45, 70, 60),
        };
        public static readonly Move[] EnemyGuards =
        {
            new("slashGuard1", 0.7f, 0.40f, 0.70f, 10, 45, 70, 60), new("standGuard1", 0.7f, 0.40f, 0.70f, 10, 45, 70, 70),
            new("jabGuard2", 0.6f, 0.35f, 0.60f, 12, 50, 80, 40), new("slashGuard2", 0.8f, 0.35f, 0.65f, 14, 45, 70, 60),
            new("standGuard2", 0.8f, 0.35f, 0.65f, 14, 45, 70, 70),
        };
        // The clips that raise the body box (BackToNormal restores it) and the ones that turn it off.
        public static readonly HashSet<string> Raised = new() { "slash", "stand", "instantStand", "slashGuard2" },
            BodyOff = new() { "slashGuard1", "standGuard1", "jabGuard2" };

        // Loading, camera, audio.
        public const float SceneFade = 1, ZoomDuration = 0.3f, MinOffsetY = 0, MaxOffsetY = 1.5f, MinZoom = 1, MaxZoom = 0.85f;
        public const float MasterVolumeDb = 0, MenuSliderValue = 0.8f, BgmVolume = 0.5f;
        // Skill-ball rows: the Windows one runs right from its spawn point, the mobile one left.
        public const int MaxBalls = 10, BatchCount = 2;
        public const float SpawnInterval = 1.5f, BallMove = 0.3f, BallSize = 120, WinSpacing = 140, MobileSpacing = -140, SkillTouchSize = 130;
        public static readonly Vector2 WinSpawnPoint = new Vector2(330, 110), MobileSpawnPoint = new Vector2(1700, 940);
        public const float SkillNumberY = 30, SkillNumberSize = 40;
        public static readonly Color BarDelayColor = new Color(1, 1, 1, 0.6f);
        // Screen rects in pixels of the 1920x1080 screen, origin bottom-left: (centre x, centre y, width, height).
        public static readonly Dictionary<string, (float x, float y, float w, float h)> Screen = new()
        {
            ["NewGame"] = (960, 660, 360, 80), ["Train"] = (960, 560, 360, 80), ["Guide"] = (960, 460, 360, 80),
            ["Settings"] = (960, 360, 360, 80), ["Exit"] = (960, 260, 360, 80), ["SettingPanel"] = (960, 540, 800, 500),
            ["MenuVolume"] = (960, 580, 500, 40), ["CloseSettings"] = (960, 420, 300, 80),
            ["PlayerStatBar"] = (400, 1040, 600, 24), ["EnemyStatBar"] = (1520, 1040, 600, 24),
            ["Canvas"] = (960, 540, 1920, 1080), ["TimerText"] = (960, 1040, 300, 50), ["TimeSpendText"] = (960, 990, 400, 50),
            ["PausePanel"] = (960, 540, 800, 640), ["Resume"] = (960, 740, 360, 80), ["PauseGuide"] = (960, 630, 360, 80),
            ["BackToMenu"] = (960, 520, 360, 80), ["PauseVolume"] = (960, 400, 500, 40),
            ["GuidePanel"] = (960, 540, 1400, 800), ["CloseGuide"] = (1500, 220, 300, 80), ["GoOn"] = (1200, 220, 300, 80), ["Back"] = (720, 220, 300, 80),
            ["GameOverPanel"] = (960, 540, 800, 500), ["Restart"] = (960, 580, 360, 80), ["GameOverMenu"] = (960, 460, 360, 80),
            ["TrainingButtons"] = (960, 250, 1000, 100), ["SlashTrain"] = (700, 250, 220, 80), ["StandTrain"] = (960, 250, 220, 80), ["JabTrain"] = (1220, 250, 220, 80),
            ["ComboTip"] = (960, 820, 400, 60), ["MoveLeft"] = (150, 200, 200, 200), ["MoveRight"] = (400, 200, 200, 200),
            ["RunLeft"] = (150, 420, 200, 180), ["RunRight"] = (400, 420, 200, 180), ["Evade"] = (1520, 200, 200, 200), ["Jump"] = (1770, 200, 200, 200),
            ["Flower"] = (1520, 420, 200, 180), ["Appel"] = (1770, 420, 200, 180), ["PauseTouch"] = (100, 940, 120, 120),
        };
    }

    /// <summary>The project's assets, made once per session and shared by the scenes as Unity assets are.</summary>
    sealed class Assets
    {
        public readonly VoidEvent afterLoaded = New<VoidEvent>(), newGame = New<VoidEvent>(), cameraShake = New<VoidEvent>(), pause = New<VoidEvent>(), setting = New<VoidEvent>();
        public readonly FloatEventSO volume = New<FloatEventSO>(), syncVolume = New<FloatEventSO>();
        public readonly AudioEvent playerFX = New<AudioEvent>(), enemyFX = New<AudioEvent>(), uiFX = New<AudioEvent>(), bgm = New<AudioEvent>();
        public readonly DataEvent data = New<DataEvent>();
        public readonly FadeEvent fade = New<FadeEvent>();
        public readonly SceneLoadEvent load = New<SceneLoadEvent>();
        public readonly GameSceneEvent menu = Scene("Menu", SceneType.Menu), main = Scene("Main"), train = Scene("Train"), guide = Scene("Guide");
        public readonly AudioMixer mixer = New<AudioMixer>();
        public readonly AudioClip music = AudioClip.Create("battle_music");
        public readonly GameObject[] balls = { Ball("slash"), Ball("stand"), Ball("jab"), Ball("ding"), Ball("solidStone") };

        public Assets() => mixer.SetFloat("MasterVolume", V.MasterVolumeDb);

        static GameSceneEvent Scene(string name, SceneType type = SceneType.Location)
        {
            var e = New<GameSceneEvent>();
            e.sceneType = type;
            e.sceneReference = new AssetReference(name);
            return e;
        }

        static GameObject Ball(string tag)
        {
            var go = new GameObject(tag + "Ball", typeof(RectTransform)) { tag = tag };
            ((RectTransform)go.transform).sizeDelta = new Vector2(V.BallSize, V.BallSize);
            go.AddComponent<Image>();
            return Host.AsAsset(go);
        }
    }

    public static void Register()
    {
        for (int layer = 0; layer < 32; layer++)
        {
            Physics2D.IgnoreLayerCollision(V.Bounce, layer);
            Physics2D.IgnoreLayerCollision(V.Feet, layer);
        }
        foreach (var (a, b) in new[] { (V.Ground, V.Sensor), (V.Ground, V.Hitbox), (V.Sensor, V.Sensor), (V.Sensor, V.Outside), (V.Hitbox, V.Hitbox), (V.Hitbox, V.Outside) })
            Physics2D.IgnoreLayerCollision(a, b);
        var s = new Assets();
        Host.RegisterScene("Init", () => Obj("InitialLoad").AddComponent<InitialLoad>().persistentScene = new AssetReference("Persistent"));
        Host.RegisterScene("Persistent", () => Persistent(s));
        Host.RegisterScene("Menu", () => Menu(s));
        Host.RegisterScene("Main", () => Battle(s, s.main));
        Host.RegisterScene("Train", () => Battle(s, s.train));
        Host.RegisterScene("Guide", () => Battle(s, s.guide));
    }

    static void Persistent(Assets s)
    {
        var loader = Obj("SceneLoader").AddComponent<SceneLoader>();
        loader.mainmenuScene = loader.menuLoadScene = s.menu;
        loader.fadeDuration = V.SceneFade;
        (loader.afterLoadedEvent, loader.newGameEvent, loader.fadeEvent, loader.loadEvent) = (s.afterLoaded, s.newGame, s.fade, s.load);

        Obj("Main Camera").AddComponent<Camera>();
        var fadeCanvas = Canvas("FadeCanvas").gameObject.AddComponent<FadeCanvas>();
        fadeCanvas.fadeImage = Img("FadeImage", fadeCanvas.transform, V.Screen["Canvas"], Color.clear);
        fadeCanvas.fadeEvent = s.fade;
        Obj("EventSystem").AddComponent<EventSystem>();
    }

    static void Menu(Assets s)
    {
        var canvas = Canvas("MenuCanvas");
        var go = Obj("Menu", canvas);
        var (menu, ui, audio, teleport) = (go.AddComponent<Menu>(), go.AddComponent<MasterUIManager>(), go.AddComponent<MasterAudioManager>(), Teleport(go, s));
        (audio.UIFXSource, audio.mixer, audio.syncVolumeEvent, audio.settingEvent, audio.volumeEvent, audio.UIFXEvent) =
            (go.AddComponent<AudioSource>(), s.mixer, s.syncVolume, s.setting, s.volume, s.uiFX);
        menu.newGameButton = Btn("NewGame", canvas, teleport.GoToMainScene).gameObject;
        Btn("Train", canvas, teleport.GoToTrain);
        Btn("Guide", canvas, teleport.GoToGuide);
        Btn("Settings", canvas, ui.OpenSetting, s.setting.RaisedEvent);
        Btn("Exit", canvas, menu.ExitGame);
        var panel = Img("SettingPanel", canvas).gameObject;
        ui.volumeSlider = Sld("MenuVolume", panel.transform, V.MenuSliderValue, s.volume.RaisedEvent);
        Btn("CloseSettings", panel.transform, ui.CloseSetting);
        panel.SetActive(false);
        (ui.settingPanel, ui.syncVolumeEvent) = (panel, s.syncVolume);
    }

    /// <summary>Main, Train and Guide: the player against WuKong2 on a long ground, and the battle UI.</summary>
    static void Battle(Assets s, GameSceneEvent self)
    {
        bool training = self == s.train, guide = self == s.guide;
        // The battle's own audio manager and camera rig, which its events call. The audio manager comes
        // first so that it listens to the BGM event before BattleMusic raises it.
        var audio = Obj("AudioManager").AddComponent<AudioManager>();
        (audio.PlayerFXEvent, audio.EnemyFXEvent, audio.UIFXEvent, audio.BGMEvent) = (s.playerFX, s.enemyFX, s.uiFX, s.bgm);
        (audio.volumeEvent, audio.pauseEvent, audio.syncVolumeEvent, audio.mixer) = (s.volume, s.pause, s.syncVolume, s.mixer);
        AudioSource Source(string name) => Obj(name, audio.transform).AddComponent<AudioSource>();
        (audio.BGMSource, audio.PlayerFXSource, audio.EnemyFXSource, audio.UIFXSource) = (Source("BGM"), Source("PlayerFX"), Source("EnemyFX"), Source("UIFX"));
        audio.BGMSource.volume = V.BgmVolume;

        var rig = Obj("CameraControl");
        rig.AddComponent<CinemachineConfiner2D>();
        rig.AddComponent<CinemachineCameraOffset>();
        rig.AddComponent<CinemachineRecomposer>();
        var camera = rig.AddComponent<CameraControl>();
        camera.virtualCamera = rig.AddComponent<CinemachineVirtualCamera>();
        camera.impulseSource = Obj("Impulse", rig.transform).AddComponent<CinemachineImpulseSource>();
        camera.strongImpulseSource = Obj("StrongImpulse", rig.transform).AddComponent<CinemachineImpulseSource>();
        (camera.zoomDuration, camera.maxOffsetY, camera.minOffsetY, camera.maxZoomScale, camera.minZoomScale) = (V.ZoomDuration, V.MaxOffsetY, V.MinOffsetY, V.MaxZoom, V.MinZoom);
        (camera.cameraShakeEvent, camera.afterLoadedEvent) = (s.cameraShake, s.afterLoaded);

        Box("Ground", null, V.GroundAt, V.GroundSize, false, V.Ground);
        Box("CameraBounce", null, V.BounceAt, V.BounceSize, true, V.Bounce, "Bounce");
        foreach (int side in new[] { -1, 1 })
            Box("Outside", null, new Vector2(side * (V.OutsideFrom + V.OutsideWidth / 2), 0), new Vector2(V.OutsideWidth, V.OutsideHeight), true, V.Outside, "Outside");

        // ---- the player ----
        var p = Actor("Player", "Player", V.PlayerStart, V.PlayerHealth, s);
        p.layer = V.Player;
        var (pBody, pData, pAnim) = (p.GetComponent<BoxCollider2D>(), p.GetComponent<Data>(), p.GetComponent<Animator>());
        p.AddComponent<SolidStone>();
        var pAudio = p.AddComponent<PlayerAudio>();
        (pAudio.enemyAudioEvent, pAudio.playerAudioEvent) = (s.enemyFX, s.playerFX);
        Clips(pAudio);
        var multiplier = p.AddComponent<PlayerDamageMultiplier>();
#if UNITY_STANDALONE_WIN
        var ch = p.AddComponent<Character>();
#else
        var ch = p.AddComponent<PlayerMobileController>();
#endif
        (ch.rb, ch.physicsCheck, ch.data, ch.boxColl) = (p.GetComponent<Rigidbody2D>(), p.GetComponent<PhysicsCheck>(), pData, pBody);
        (ch.walkSpeed, ch.runSpeed, ch.jumpForce, ch.evadeForce, ch.appelForce, ch.hurtForce) = (V.WalkSpeed, V.RunSpeed, V.JumpForce, V.EvadeForce, V.AppelForce, V.HurtForce);
        ch.playerAnimation = p.AddComponent<PlayerAnimation>();
        var parryLight = p.AddComponent<ParryLight>();
        parryLight.lightTip = Obj("ParryLight", p.transform).AddComponent<Light2D>();
        var pHits = new Dictionary<string, Attack>();
        foreach (var m in V.PlayerMoves) pHits[m.State] = Hit(p, m, s);
        foreach (var m in V.PlayerGuards) pHits[m.State] = Hit(p, m, s);
        (multiplier.normalSlashAttack, multiplier.standAttack, multiplier.jabAttack, multiplier.slashGuard2) = (pHits["heavyAttack"], pHits["stand"], pHits["jab"], pHits["slashGuard2"]);
        var pParry = Part(p, "Parry", V.ParryBox, 0, "parry");
        pParry.AddComponent<Parry>();
        var sensor = Part(p, "DodgeSensor", V.DodgeSensor, V.Sensor);
        sensor.AddComponent<PerfectDodge>();
        var ding = Part(p, "Ding", V.DingBox, V.Sensor, "Ding");
        ding.AddComponent<Spell>();
        var pStone = Part(p, "Stone", V.StoneBox, V.Sensor, "solidStone");
        pStone.AddComponent<Spell>();

        pAnim.AddState("idle", V.IdleClip, true);
        pAnim.AddState("hurt", V.HurtClip, false, New<DamageFinish>(), New<HurtAnimation>());
        pAnim.AddState("death", V.DeathClip, false).Message(V.DeathEvent, "DestroyAfterAnimation", pAnim);
        pAnim.AddState("evade", V.EvadeClip, false, New<EvadeFinish>()).Active(sensor, 0, V.SensorTo);
        pAnim.AddState("perfect-dodge", V.PerfectDodgeClip, false, New<DodgeFinish>());
        pAnim.AddState("appel", V.AppelClip, false, New<EvadeFinish>()).Active(pParry, 0, V.ParryTo).Event(V.BodyBack, () => pBody.enabled = true);
        foreach (var m in V.PlayerMoves) Clip(pAnim, m, pHits[m.State], New<AttackFinish>(), V.BodyBack);
        foreach (var m in V.PlayerGuards)
        {
            var state = Clip(pAnim, m, pHits[m.State], New<ParryFinish>(), V.BodyBack);
            if (V.BodyOff.Contains(m.State)) state.Active(pParry, 0, V.GuardParryTo).Event(V.BodyBack, () => pBody.enabled = true);
        }
        pAnim.AddState("ding", V.DingClip, false, New<SpellFinish>()).Active(ding, V.DingFrom, V.DingTo);
        pAnim.AddState("solidStone", V.StoneClip, false, New<SpellFinish>()).Active(pStone, V.StoneFrom, V.StoneTo)
            .Message(0, "StartChange", pAnim).Message(V.BodyBack, "EndChange", pAnim);

        // ---- the enemy ----
        var e = Actor("WuKong2", "Enemy", V.EnemyStart, V.EnemyHealth, s);
        e.transform.localScale = new Vector3(-1, 1, 1);
        var (eData, eAnim) = (e.GetComponent<Data>(), e.GetComponent<Animator>());
        var eAudio = e.AddComponent<EnemyAudio>();
        (eAudio.enemyAudioEvent, eAudio.playerAudioEvent) = (s.enemyFX, s.playerFX);
        Clips(eAudio);
        var wk = e.AddComponent<WuKong2>();
        Set(wk, "comboSet", new ComboSet());
        (wk.walkSpeed, wk.runSpeed, wk.hurtForce, wk.evadeForce, wk.appelForce, wk.faceDir) = (V.EnemyWalk, V.EnemyRun, V.EnemyHurtForce, V.EnemyEvadeForce, V.EnemyAppelForce, -1);
        (wk.checkSize, wk.checkDistance, wk.attackLayer, wk.cameraShakeEvent) = (V.EnemyCheckSize, V.EnemyCheckDistance, V.EnemyAttackLayer, s.cameraShake);
        (wk.target, wk.player, ch.target, ch.enemy) = (p.transform, ch, e.transform, wk);
        var trainingMode = training ? e.AddComponent<TrainingMode>() : null;
        var eParry = Part(e, "Parry", V.ParryBox, 0, "parry");
        eParry.AddComponent<Parry>();
        var eStone = Part(e, "Stone", V.StoneBox, V.Sensor, "solidStone");
        eStone.AddComponent<Spell>();
        eAnim.AddState("idle", V.IdleClip, true);
        foreach (var m in V.EnemyMoves)
            Clip(eAnim, m, Hit(e, m, s), New<EnemyAttackFinish>(), V.EnemyAttackEnd).Message(V.EnemyAttackEnd, "AttackFinish", eAnim);
        foreach (var m in V.EnemyGuards)
        {
            var state = Clip(eAnim, m, Hit(e, m, s), New<EnemyParryFinish>(), V.BodyBack);
            if (V.BodyOff.Contains(m.State)) state.Active(eParry, 0, V.GuardParryTo);
        }
        eAnim.AddState("solidStone", V.StoneClip, false, New<EnemySpellFinish>()).Active(eStone, V.StoneFrom, V.StoneTo)
            .Event(V.StoneFrom, () => e.GetComponent<BoxCollider2D>().enabled = false);   // EnemySpellFinish turns it back on
        eAnim.AddState("appel", V.EnemyAppelClip, false, New<EnemyEvadeFinish>()).Active(eParry, 0, V.ParryTo);
        eAnim.AddState("evadeFront", V.EnemyEvadeClip, false, New<EnemyEvadeFinish>());
        eAnim.AddState("evadeBack", V.EnemyEvadeClip, false, New<EnemyEvadeFinish>());
        eAnim.AddState("hurt", V.HurtClip, false);
        eAnim.AddState("death", V.DeathClip, false).Message(V.DeathEvent, "DestroyAfterAnimation", eAnim);
        var dingMark = Obj("DingEffect").AddComponent<DingEffect>();
        dingMark.gameObject.AddComponent<SpriteRenderer>();
        dingMark.Offset = V.DingOffset;

        // ---- the UI, made after the player so that its Update runs after Character.Update ----
        var canvas = Canvas("UICanvas");
        var ui = canvas.gameObject.AddComponent<UIManager>();
        (ui.pauseEvent, ui.dataEvent, ui.syncVolumeEvent) = (s.pause, s.data, s.syncVolume);
        ui.playerStatBar = Bar<PlayerStatBar>("PlayerStatBar", canvas, out var pFill, out var pDelay);
        (ui.playerStatBar.healthImage, ui.playerStatBar.healthDelayImage) = (pFill, pDelay);
        ui.enemyStatBar = Bar<EnemyStatBar>("EnemyStatBar", canvas, out var eFill, out var eDelay);
        (ui.enemyStatBar.healthImage, ui.enemyStatBar.healthDelayImage) = (eFill, eDelay);
        var teleport = Teleport(Obj("Teleport", canvas), s);
        (teleport.sceneToGo, teleport.sceneToBack) = (guide ? s.train : self, s.menu);
        var time = Obj("TimeManager", canvas).AddComponent<TimeManager>();
        (time.timerText, time.timeSpendText) = (Text("TimerText", canvas, V.Screen["TimerText"], ""), Text("TimeSpendText", canvas, V.Screen["TimeSpendText"], ""));
        s.newGame.OnEventRaised += time.StartTimer;
        var uiAudio = Obj("UIAudio", canvas).AddComponent<UIAudio>();
        uiAudio.audioEvent = s.uiFX;
        Clips(uiAudio);
        var music = Obj("BattleMusic", canvas).AddComponent<AudioDefinition>();
        (music.audioEvent, music.audioClip, music.playOnEnable) = (s.bgm, s.music, true);

        var pause = Img("PausePanel", canvas).gameObject;
        Btn("Resume", pause.transform, ui.TogglePausePanel);
        Btn("PauseGuide", pause.transform, ui.ViewGuideWhenPause);
        Btn("BackToMenu", pause.transform, teleport.GoToMenu);
        ui.volumeSlider = Sld("PauseVolume", pause.transform, V.MenuSliderValue, s.volume.RaisedEvent);
#if !UNITY_STANDALONE_WIN
        var sliderTouch = ui.volumeSlider.gameObject.AddComponent<SliderTouchArea>();
        Set(sliderTouch, "sensitivity", 1f);
        Set(sliderTouch, "clampValue", false);
#endif
        UiTouches(pause.transform, ("Resume", ui.TogglePausePanel), ("PauseGuide", ui.ViewGuideWhenPause), ("BackToMenu", teleport.GoToMenu));
        var guidePanel = Img("GuidePanel", canvas).gameObject;
        Btn("CloseGuide", guidePanel.transform, ui.TurnOffGuide);
        UiTouches(guidePanel.transform, ("CloseGuide", ui.TurnOffGuide));
        if (guide)
        {
            Btn("GoOn", guidePanel.transform, teleport.Transition);
            Btn("Back", guidePanel.transform, teleport.BackToPreviousScene);
            UiTouches(guidePanel.transform, ("GoOn", teleport.Transition), ("Back", teleport.BackToPreviousScene));
        }
        var gameOver = Img("GameOverPanel", canvas).gameObject;
        UnityAction restart = training ? teleport.GoToTrain : guide ? teleport.GoToGuide : teleport.GoToMainScene;
        Btn("Restart", gameOver.transform, restart);
        Btn("GameOverMenu", gameOver.transform, teleport.GoToMenu);
        UiTouches(gameOver.transform, ("Restart", restart), ("GameOverMenu", teleport.GoToMenu));
        (ui.pausePanel, ui.guidePanel) = (pause, guidePanel);
        foreach (var panel in new[] { pause, guidePanel, gameOver }) panel.SetActive(panel == guidePanel && guide);

        var status = Obj("TouchStatus", canvas).AddComponent<TouchStatus>();
        (status.uiManager, status.pausePanel, status.gameOverPanel, status.guidePanel) = (ui, pause, gameOver, guidePanel);

        var spawner = Spawner<Spawner>("Spawner", canvas, V.WinSpawnPoint, out var winPoint, out var winTip);
        (spawner.spawnPoint, spawner.comboTip, spawner.maxChildren, spawner.batchCount, spawner.spawnInterval, spawner.moveDuration, spawner.pixelSpacing) =
            (winPoint, winTip, V.MaxBalls, V.BatchCount, V.SpawnInterval, V.BallMove, V.WinSpacing);
        (spawner.childPrefabs1, spawner.childPrefabs2, spawner.childPrefabs3, spawner.childPrefabs4) = (s.balls, s.balls[..3], s.balls[3..], s.balls);
        var mobileSpawner = Spawner<SpawnerMobile>("SpawnerMobile", canvas, V.MobileSpawnPoint, out var mobilePoint, out var mobileTip);
        (mobileSpawner.spawnPoint, mobileSpawner.comboTip, mobileSpawner.maxChildren, mobileSpawner.batchCount, mobileSpawner.spawnInterval, mobileSpawner.moveDuration, mobileSpawner.pixelSpacing) =
            (mobilePoint, mobileTip, V.MaxBalls, V.BatchCount, V.SpawnInterval, V.BallMove, V.MobileSpacing);
        (mobileSpawner.childPrefabs1, mobileSpawner.childPrefabs2, mobileSpawner.childPrefabs3, mobileSpawner.childPrefabs4) = (s.balls, s.balls[..3], s.balls[3..], s.balls);
        var numbers = Obj("SkillNumOnWindows", canvas);
        for (int i = 0; i < V.MaxBalls; i++)
            Text("SkillNum" + (i + 1), numbers.transform, (V.WinSpawnPoint.x + i * V.WinSpacing, V.SkillNumberY, V.SkillNumberSize, V.SkillNumberSize), ((i + 1) % 10).ToString());

        var touch = Obj("MobileTouch", canvas).transform;
        Touch("MoveRight", touch, ch.Move_Right, ch.Move_Right, ch.CancelMove);
        Touch("MoveLeft", touch, ch.Move_Left, ch.Move_Left, ch.CancelMove);
        Touch("RunRight", touch, ch.Run_Right, ch.Run_Right, ch.CancelMove);
        Touch("RunLeft", touch, ch.Run_Left, ch.Run_Left, ch.CancelMove);
        Touch("Jump", touch, ch.Jump);
        Touch("Evade", touch, ch.Evade);
        Touch("Appel", touch, ch.Appel);
        Touch("Flower", touch, ch.FlowerFront_Mobile);
        Touch("PauseTouch", touch, ui.TogglePausePanel);
        UnityAction[] skills = { ch.One_Mobile, ch.Two_Mobile, ch.Three_Mobile, ch.Four_Mobile, ch.Five_Mobile, ch.Six_Mobile, ch.Seven_Mobile, ch.Eight_Mobile, ch.Nine_Mobile, ch.Ten_Mobile };
        for (int i = 0; i < skills.Length; i++)
            Touch("Skill" + (i + 1), touch, skills[i], rect: (V.MobileSpawnPoint.x + i * V.MobileSpacing, V.MobileSpawnPoint.y, V.SkillTouchSize, V.SkillTouchSize));
        (ui.mobileTouch, ui.spawnerMobile, ui.spawnerWin, ui.skillNumOnWindows) = (touch.gameObject, mobileSpawner.gameObject, spawner.gameObject, numbers);
        spawner.gameObject.SetActive(false);    // UIManager.Awake turns these two on in the Windows build,
        numbers.SetActive(false);               // and the mobile touch areas and spawner off.

        if (training)
        {
            var buttons = Ui("TrainingButtons", canvas).gameObject;
            Btn("SlashTrain", buttons.transform, trainingMode.SlashTrain);
            Btn("StandTrain", buttons.transform, trainingMode.StandTrain);
            Btn("JabTrain", buttons.transform, trainingMode.JabTrain);
            buttons.SetActive(false);
            trainingMode.TrainingBtn = buttons;
        }

        // ---- events ----
        ch.skillBall.AddListener(spawner.Check);
        ch.skillBall.AddListener(mobileSpawner.Check);
        spawner.returnEvent.AddListener(ch.AttackManager);
        mobileSpawner.returnEvent.AddListener(ch.AttackManager);
        ch.reading.AddListener(wk.IsPlayerAttack);
        pData.OnTakeDamage.AddListener(ch.GetHurt);
        pData.OnTakeDamage.AddListener(_ => ch.playerAnimation.PlayerHurt());
        pData.OnDie.AddListener(ch.PlayerDead);
        pData.OnDie.AddListener(wk.PlayerDie);
        pData.OnDie.AddListener(() => gameOver.SetActive(true));
        pData.OnDie.AddListener(time.StopTimer);
        pData.OnDie.AddListener(time.DonotDisplayTime);
        pData.OnParry.AddListener(parryLight.ActivateParryLight);
        pData.OnKnockOut.AddListener(ch.BeKnockOut);
        pData.OnPerfectDodge.AddListener(_ => ch.PerfectDodge());
        eData.OnTakeDamage.AddListener(wk.OnTakeDamage);
        eData.OnDie.AddListener(wk.OnDie);
        eData.OnDie.AddListener(uiAudio.PlayBattlewinAudio);
        eData.OnDie.AddListener(time.StopTimer);
        eData.OnKnockOut.AddListener(wk.BeKnockOut);
        eData.OnFrozen.AddListener(dingMark.ShowDing);
        eData.OnFrozen.AddListener(_ => eAudio.PlayOnFrozenAudio());
        eData.BreakFrozen.AddListener(dingMark.HideDing);
        eData.BreakFrozen.AddListener(eAudio.PlayBreakFrozenAudio);
        pData.OnDie.AddListener(audio.PlayerStopBGM);
        eData.OnDie.AddListener(audio.EnemyStopBGM);
        ch.cameraSizeChange.AddListener(camera.CameraZoom);
        wk.cameraSizeChange.AddListener(camera.CameraZoom);
    }

    // ---- building blocks ----

    static T New<T>() where T : ScriptableObject, new() => ScriptableObject.CreateInstance<T>();

    static GameObject Obj(string name, Transform parent = null, string tag = "Untagged", int layer = 0)
    {
        var go = new GameObject(name) { tag = tag, layer = layer };
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static BoxCollider2D Box(string name, Transform parent, Vector2 at, Vector2 size, bool trigger, int layer = 0, string tag = "Untagged")
    {
        var box = Obj(name, parent, tag, layer).AddComponent<BoxCollider2D>();
        box.transform.localPosition = at;
        (box.size, box.isTrigger) = (size, trigger);
        return box;
    }

    /// <summary>A trigger child in front of the body (centre x, width, height), inactive until a clip turns it on.</summary>
    static GameObject Part(GameObject owner, string name, Vector3 box, int layer, string tag = "Untagged")
    {
        var go = Box(name, owner.transform, new Vector2(box.x, 0), new Vector2(box.y, box.z), true, layer, tag).gameObject;
        go.SetActive(false);
        return go;
    }

    static Attack Hit(GameObject owner, Move m, Assets s)
    {
        var go = Part(owner, m.State + "Hit", new Vector3(m.X, m.W, m.H), V.Hitbox);
        var attack = go.AddComponent<Attack>();
        attack.Damage = m.Damage;
        if (m.Strong) go.AddComponent<StrongAttack>().cameraShakeEvent = s.cameraShake;
        return attack;
    }

    /// <summary>An attack clip: its hitbox on while it hits, BackToNormal for the clips that raise the body
    /// box, and a close-up for the strong ones.</summary>
    static AnimatorState Clip(Animator anim, Move m, Attack hit, StateMachineBehaviour finish, float end)
    {
        var state = anim.AddState(m.State, m.Length, false, finish).Active(hit.gameObject, m.From, m.To);
        if (V.Raised.Contains(m.State) || anim.CompareTag("Enemy")) state.Message(end, "BackToNormal", anim);
        if (m.Strong) state.Message(0, "CameraZoomIn", anim).Message(end, "CameraZoomOut", anim);
        return state;
    }

    /// <summary>What the player and the enemy share: body, feet, ground check, animator, Data, fading sprite.</summary>
    static GameObject Actor(string name, string tag, Vector3 at, float health, Assets s)
    {
        var go = Obj(name, null, tag);
        go.transform.position = at;
        var rb = go.AddComponent<Rigidbody2D>();
        (rb.mass, rb.gravityScale) = (V.Mass, V.GravityScale);
        var body = go.AddComponent<BoxCollider2D>();
        (body.offset, body.size) = (V.BodyOffset, V.BodySize);
        var check = go.AddComponent<PhysicsCheck>();
        (check.bottomOffset, check.leftOffset, check.rightOffset, check.checkRadius, check.groundLayer) = (V.CheckBottom, V.CheckLeft, V.CheckRight, V.CheckRadius, 1 << V.Ground);
        go.AddComponent<Animator>();
        var data = go.AddComponent<Data>();
        (data.newGameEvent, data.maxHealth, data.currentHealth) = (s.newGame, health, health);
        (data.invulnerableDuration, data.frozeDuration, data.globelParryTime) = (V.Invulnerable, V.FrozeTime, V.ParryTime);
        data.OnHealthChange.AddListener(s.data.OnHealthChange);
        var alpha = go.AddComponent<AlphaController>();
        (alpha.fadeDuration, alpha.RestoreFadeDuration, alpha.minAlpha) = (V.FadeTime, V.RestoreFadeTime, V.MinAlpha);
        Obj("Sprite", go.transform).AddComponent<SpriteRenderer>();
        Box("Feet", go.transform, V.FeetAt, V.FeetSize, false, V.Feet, tag);
        return go;
    }

    static Teleport Teleport(GameObject go, Assets s)
    {
        var t = go.AddComponent<Teleport>();
        (t.sceneLoadEvent, t.mainScene, t.menuScene, t.trainScene, t.guideScene) = (s.load, s.main, s.menu, s.train, s.guide);
        return t;
    }

    // ---- UI ----

    static RectTransform Ui(string name, Transform parent, (float x, float y, float w, float h)? rect = null)
    {
        var r = rect ?? V.Screen[name];
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        rt.sizeDelta = new Vector2(r.w, r.h);
        rt.position = new Vector3(r.x, r.y);
        return rt;
    }

    static Transform Canvas(string name)
    {
        var rt = Ui(name, null, V.Screen["Canvas"]);
        rt.gameObject.AddComponent<Canvas>();
        return rt;
    }

    static Image Img(string name, Transform parent, (float x, float y, float w, float h)? rect = null, Color? color = null)
    {
        var image = Ui(name, parent, rect).gameObject.AddComponent<Image>();
        image.color = color ?? Color.white;
        return image;
    }

    static Button Btn(string name, Transform parent, params UnityAction[] clicks)
    {
        var button = Img(name, parent).gameObject.AddComponent<Button>();
        foreach (var click in clicks) button.onClick.AddListener(click);
        return button;
    }

    static Slider Sld(string name, Transform parent, float value, UnityAction<float> changed)
    {
        var slider = Ui(name, parent).gameObject.AddComponent<Slider>();
        slider.value = value;
        slider.onValueChanged.AddListener(changed);
        return slider;
    }

    static TextMeshProUGUI Text(string name, Transform parent, (float x, float y, float w, float h) rect, string text)
    {
        var t = Ui(name, parent, rect).gameObject.AddComponent<TextMeshProUGUI>();
        t.text = text;
        return t;
    }

    static T Bar<T>(string name, Transform parent, out Image fill, out Image delay) where T : Component
    {
        var bar = Ui(name, parent);
        var r = V.Screen[name];
        delay = Img(name + "Delay", bar, r, V.BarDelayColor);
        fill = Img(name + "Fill", bar, r, Color.white);
        return bar.gameObject.AddComponent<T>();
    }

    static T Spawner<T>(string name, Transform parent, Vector2 point, out Transform spawnPoint, out GameObject tip) where T : Component
    {
        var go = Ui(name, parent, V.Screen["Canvas"]);
        spawnPoint = Ui("SpawnPoint", go, (point.x, point.y, V.BallSize, V.BallSize));
        tip = Img("ComboTip", go).gameObject;
        return go.gameObject.AddComponent<T>();
    }

    /// <summary>A battle touch area: touchEvent on a press inside it, performEvent each frame while held,
    /// canceltouchEvent on the lift.</summary>
    static void Touch(string name, Transform parent, UnityAction touch, UnityAction perform = null, UnityAction cancel = null, (float, float, float, float)? rect = null) =>
        Wire(Img(name, parent, rect).gameObject.AddComponent<TouchAreaController>(), touch, perform, cancel);

    /// <summary>UI touch areas on a panel, over the buttons of the same names.</summary>
    static void UiTouches(Transform panel, params (string button, UnityAction touch)[] areas)
    {
        foreach (var (button, touch) in areas)
            Wire(Img(button + "Touch", panel, V.Screen[button]).gameObject.AddComponent<UITouchAreaController>(), touch, null, null);
    }

    static void Wire(Component area, UnityAction touch, UnityAction perform, UnityAction cancel)
    {
        foreach (var (field, call) in new[] { ("touchEvent", touch), ("performEvent", perform), ("canceltouchEvent", cancel) })
            if (call != null) ((UnityEvent)Get(area, field)).AddListener(call);
    }

    // ---- serialized private fields (the editor sets them; here reflection does) ----

    static FieldInfo Field(object o, string name)
    {
        for (var t = o.GetType(); t != null; t = t.BaseType)
            if (t.GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly) is FieldInfo f) return f;
        throw new MissingFieldException(o.GetType().Name, name);
    }

    /// <summary>A field of the object or its bases, private ones included (the host and tests read these too).</summary>
    public static object Get(object o, string name) => Field(o, name).GetValue(o);
    public static void Set(object o, string name, object value) => Field(o, name).SetValue(o, value);

    /// <summary>Fills every AudioClip field of a component with a placeholder clip named after the field.</summary>
    static void Clips(Component c)
    {
        foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
            if (f.FieldType == typeof(AudioClip) && f.GetValue(c) == null) f.SetValue(c, AudioClip.Create(f.Name));
    }
}
