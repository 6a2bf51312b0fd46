// The host: does Unity's part for the game. It registers the scenes (Scenes.cs), loads "Init", runs frames
// and reads typed commands, one a line, from standard input (see README.md). It decides nothing of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using Cinemachine;
using TMPro;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.EventSystems;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Session
{
    public static void Main(string[] args)
    {
        // When "--seed" is absent, IndexOf gives -1 and the seed comes from Environment.TickCount,
        // so runs differ. With "--seed 42", the seed is the argument after the flag, and equal
        // seeds give equal UnityEngine.Random sequences.
        int seed = Array.IndexOf(args, "--seed") is int i && i >= 0 ? int.Parse(args[i + 1]) : Environment.TickCount;
        Start(seed);
        string line;
        // Stops on the quit command or at the end of input, where ReadLine returns null. The
        // assignment sits after the QuitRequested check, so no line is read once quit is set.
        while (!Host.QuitRequested && (line = Console.ReadLine()) != null)
        {
            string output = Execute(line);
            if (output.Length > 0) Console.Write(output);
        }
    }

    /// <summary>A fresh engine with the scenes registered and "Init" loaded, as starting the game.</summary>
    public static void Start(int seed)
    {
        // Host.Reset runs first so nothing from an earlier session survives before the seed is set
        // and the scenes are registered again.
        Host.Reset();
        UnityEngine.Random.InitState(seed);
        Scenes.Register();
        new AssetReference("Init").LoadSceneAsync(LoadSceneMode.Single);
        // Runs half a second, the same unit the wait command takes, so the loading that starts
        // from Init gets frames before the first command is read.
        Host.Run(0.5f);
    }

    /// <summary>
    /// The invariant culture makes "0.5" parse the same under any system locale.
    /// </summary>
    static float Num(string s) => float.Parse(s, CultureInfo.InvariantCulture);

    /// <summary>Runs one command; returns what it prints (show and list), Debug.Log lines go to Host.Log.</summary>
    public static string Execute(string line)
    {
        // Repeated spaces give no empty parts, so "press  a" still has two parts.
        var p = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        // Blank lines and lines starting with # are comments in a command script: they print
        // nothing and run no frame.
        if (p.Length == 0 || p[0].StartsWith("#")) return "";
        switch (p[0])
        {
            case "press": InputHost.Press(p[1]); break;
            case "hold": InputHost.Hold(p[1]); break;
            case "release": InputHost.Release(p[1]); break;
            case "touch": InputHost.Touch(Num(p[1]), Num(p[2])); break;
            case "drag": InputHost.Drag(Num(p[1]), Num(p[2])); break;
            case "lift": InputHost.Lift(); break;
            case "click":
                // If several active buttons share the name, the first one found is clicked. An
                // inactive panel's buttons are never matched.
                var button = OnScreen<Button>().FirstOrDefault(b => b.name == p[1]);
                if (button == null) return $"no button {p[1]} on screen\n";
                button.Click();
                break;
            case "set":
                var slider = OnScreen<Slider>().FirstOrDefault(s => s.name == p[1]);
                if (slider == null) return $"no slider {p[1]} on screen\n";
                slider.value = Num(p[2]);
                break;
            // wait, show, list and quit return here and skip the single Host.Frame below. Only the
            // input commands, and click and set when they succeed, are followed by exactly one
            // frame.
            case "wait": Host.Run(Num(p[1])); return "";
            case "show": return Show();
            case "list": return List();
            case "quit": Host.QuitRequested = true; return "";
            default: return $"unknown command: {line}\n";
        }
        Host.Frame();
        return "";
    }

    /// <summary>
    /// Filters by the GameObject's activeInHierarchy, so children of an inactive parent are
    /// excluded. Whether the component itself is enabled is not checked.
    /// </summary>
    static IEnumerable<T> OnScreen<T>() where T : Component =>
        Host.Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.GetComponents<T>());

    static string RectOf(Component c)
    {
        // Objects without a RectTransform get no bracket, so world objects print only their name.
        if (!(c.transform is RectTransform r)) return "";
        // rect.x and rect.y are the min corner relative to the pivot. Adding the position gives
        // the min corner on screen. Example: a centred pivot at (960, 660) with size 360×80 gives
        // min (780, 620), printed as [780,620 1140,700].
        Vector2 min = (Vector2)r.position + new Vector2(r.rect.x, r.rect.y);
        return $" [{min.x:0},{min.y:0} {min.x + r.rect.width:0},{min.y + r.rect.height:0}]";
    }

    static string List()
    {
        var sb = new StringBuilder();
        foreach (var b in OnScreen<Button>()) sb.AppendLine($"button {b.name}{RectOf(b)}");
        foreach (var s in OnScreen<Slider>()) sb.AppendLine($"slider {s.name} {s.value:0.##}{RectOf(s)}");
        foreach (var t in OnScreen<TouchAreaController>()) sb.AppendLine($"touch {t.name}{RectOf(t)}");
        foreach (var t in OnScreen<UITouchAreaController>()) sb.AppendLine($"uitouch {t.name}{RectOf(t)}");
        return sb.ToString();
    }

    /// <summary>
    /// Only the names whose flag is true are printed. With no flag set, the result is an empty
    /// string.
    /// </summary>
    static string Flags(params (string name, bool on)[] flags) => string.Join(" ", flags.Where(f => f.on).Select(f => f.name));

    static string Body(Component c, Data data, Animator anim, Rigidbody2D rb)
    {
        // The tint is read from the first SpriteRenderer in the children's property block. Without
        // a renderer the block stays empty.
        var renderer = c.GetComponentInChildren<SpriteRenderer>();
        var block = new MaterialPropertyBlock();
        renderer?.GetPropertyBlock(block);
        var tint = block.GetColor("_Color");
        var box = c.GetComponent<BoxCollider2D>();
        // "face" is the sign of localScale.x, so -1 means facing left. A missing BoxCollider2D
        // would fail at box.enabled.
        return $"pos {c.transform.position} vel {rb.velocity} face {c.transform.localScale.x:0} health {data.currentHealth:0.#}/{data.maxHealth:0} " +
               $"anim {anim.CurrentState} speed {anim.speed:0.#} body {(box.enabled ? "on" : "off")}" +
               (tint.a > 0 ? $" tint {tint}" : "") +
               $" | {Flags(("invulnerable", data.invulnerable), ("frozen", data.isFrozen), ("parry", data.isParry))}";
    }

    static string Show()
    {
        var sb = new StringBuilder();
        // Uses unscaled time, so the clock keeps moving while timeScale is 0, as in a pause.
        sb.AppendLine($"scenes: {string.Join(", ", Host.LoadedScenes)}  timeScale {Time.timeScale:0.##}  time {Time.unscaledTime:0.00}");
        var fade = Object.FindObjectOfType<FadeCanvas>();
        if (fade) sb.AppendLine($"fade: {fade.fadeImage.color}  selected: {EventSystem.current?.currentSelectedGameObject?.name ?? "-"}");
        var player = Object.FindObjectOfType<Character>();
        if (player)
            sb.AppendLine($"player ({player.GetType().Name}): {Body(player, player.data, player.GetComponent<Animator>(), player.rb)} " +
                          Flags(("walking", !player.isRunning && player.rb.velocity.x != 0), ("running", player.isRunning), ("hurt", player.isHurt), ("dead", player.isDead),
                                ("attack", player.isAttack), ("heavy", player.isHeavyAttack), ("evade", player.isEvade), ("spell", player.isSpell),
                                ("perfectDodge", player.isPerfectDodge), ("ground", player.physicsCheck.isGround)));
        var enemy = Object.FindObjectOfType<Enemy>();
        if (enemy)
            sb.AppendLine($"enemy ({enemy.GetType().Name}, {Scenes.Get(enemy, "currentState")?.GetType().Name}): {Body(enemy, enemy.data, enemy.anim, enemy.rb)} " +
                          Flags(("hurt", enemy.isHurt), ("dead", enemy.isDead), ("attack", enemy.isAttack), ("heavy", enemy.isHeavyAttack),
                                ("evade", enemy.isEvade), ("spell", enemy.isSpell), ("playerAttack", enemy.isPlayerAttack), ("training", enemy.trainingMode)));
        foreach (var spawner in OnScreen<Spawner>())
            sb.AppendLine($"balls: {string.Join(" ", ((List<GameObject>)Scenes.Get(spawner, "spawnedChildren")).Select(b => b.tag))}  combo {spawner.combo}");
        foreach (var spawner in OnScreen<SpawnerMobile>())
            sb.AppendLine($"balls (mobile): {string.Join(" ", ((List<GameObject>)Scenes.Get(spawner, "spawnedChildren")).Select(b => b.tag))}  combo {spawner.combo}");
        // Panels are recognised only by name suffix: an active object ending in Panel, Tip or
        // Buttons counts as open.
        var open = Host.Objects.Where(g => g.activeInHierarchy && (g.name.EndsWith("Panel") || g.name.EndsWith("Tip") || g.name.EndsWith("Buttons"))).Select(g => g.name);
        sb.AppendLine($"open: {string.Join(", ", open)}");
        var ui = Object.FindObjectOfType<UIManager>();
        if (ui)
            sb.AppendLine($"bars: player {ui.playerStatBar.healthImage.fillAmount:0.00} (delay {ui.playerStatBar.healthDelayImage.fillAmount:0.00})  " +
                          $"enemy {ui.enemyStatBar.healthImage.fillAmount:0.00} (delay {ui.enemyStatBar.healthDelayImage.fillAmount:0.00})");
        foreach (var s in OnScreen<Slider>()) sb.AppendLine($"slider {s.name}: {s.value:0.###}");
        var timer = Object.FindObjectOfType<TimeManager>();
        if (timer) sb.AppendLine($"timer: '{timer.timerText.text}'");
        var light = Object.FindObjectOfType<ParryLight>();
        // Searches Host.Objects without an activity filter, unlike FindObjectOfType, which skips
        // inactive objects. A hidden DingEffect is therefore still found, and its activeSelf
        // decides between "shown at" and "hidden".
        var ding = Host.Objects.Select(g => g.GetComponent<DingEffect>()).FirstOrDefault(d => d != null);
        if (light) sb.AppendLine($"parry light: {(light.lightTip.enabled ? "on" : "off")}  ding: {(ding != null && ding.gameObject.activeSelf ? "shown at " + ding.transform.position : "hidden")}");
        var camera = Object.FindObjectOfType<CameraControl>();
        if (camera)
        {
            var confiner = camera.GetComponent<CinemachineConfiner2D>();
            sb.AppendLine($"camera: offset {camera.GetComponent<CinemachineCameraOffset>().m_Offset.y:0.##} zoom {camera.GetComponent<CinemachineRecomposer>().m_ZoomScale:0.##} " +
                          $"shakes {camera.impulseSource.impulses} strong {camera.strongImpulseSource.impulses} bounds {(confiner.m_BoundingShape2D ? confiner.m_BoundingShape2D.name : "-")}");
        }
        var audio = Object.FindObjectOfType<AudioManager>();
        if (audio)
        {
            string Src(string n, AudioSource s) => $"{n} {s.clip?.name ?? "-"} {(s.isPlaying ? "playing" : "stopped")} vol {s.volume:0.##}";
            // The bool result of GetFloat is ignored. If the mixer has no MasterVolume parameter,
            // db keeps the value GetFloat wrote to it.
            audio.mixer.GetFloat("MasterVolume", out float db);
            sb.AppendLine($"audio: {Src("bgm", audio.BGMSource)}; {Src("player", audio.PlayerFXSource)}; {Src("enemy", audio.EnemyFXSource)}; {Src("ui", audio.UIFXSource)}; mixer {db:0.#} dB");
        }
        return sb.ToString();
    }
}
