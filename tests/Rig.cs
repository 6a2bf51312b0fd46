// The small rig of the rule tests: a fresh engine with one scene, "Rig", built by the test, and the
// parts that several rigs share. The engine is static, so tests never run in parallel.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

static class Rig
{
    /// <summary>Debug.Log lines and the errors the engine caught in messages and coroutines.</summary>
    public static readonly List<string> Log = new List<string>();

    /// <summary>Builds the scene "Rig" as a scene load does: Awake and OnEnable run after
    /// <paramref name="build"/> returns, then Start and the first Update in the same frame.</summary>
    public static void Build(Action build)
    {
        Host.Reset();
        Log.Clear();
        Host.Log = line => { Log.Add(line); Console.WriteLine(line); };
        Host.RegisterScene("Rig", build);
        new AssetReference("Rig").LoadSceneAsync(LoadSceneMode.Single);
        Host.Frame();
    }

    /// <summary>Fails if the engine caught an exception in a message or coroutine since Build.</summary>
    public static void NoErrors() => Xunit.Assert.DoesNotContain(Log, line => line != null && line.Contains("Exception"));

    /// <summary>Data with 100 health, 0.5 s invulnerability, a 2 s freeze and a 5 s parry window.</summary>
    public static Data AddData(GameObject go)
    {
        var d = go.AddComponent<Data>();
        d.newGameEvent = ScriptableObject.CreateInstance<VoidEvent>();
        d.maxHealth = d.currentHealth = 100;
        d.invulnerableDuration = 0.5f;
        d.frozeDuration = 2;
        d.globelParryTime = 5;
        return d;
    }

    /// <summary>An audio event asset with one listener that notes each clip's name.</summary>
    public static AudioEvent Sound(List<string> heard)
    {
        var e = ScriptableObject.CreateInstance<AudioEvent>();
        e.onEventRaised += clip => heard.Add(clip?.name);
        return e;
    }

    public static VoidEvent Void(Action raised = null)
    {
        var e = ScriptableObject.CreateInstance<VoidEvent>();
        if (raised != null) e.OnEventRaised += new UnityAction(raised);
        return e;
    }

    /// <summary>Four hitbox children with damages 10 (normal slash), 20 (stand), 30 (jab), 40 (slashGuard2).</summary>
    public static void Hitboxes(PlayerDamageMultiplier m)
    {
        Attack Box(int damage)
        {
            var go = new GameObject("Hitbox" + damage);
            go.transform.SetParent(m.transform);
            var a = go.AddComponent<Attack>();
            a.Damage = damage;
            return a;
        }
        m.normalSlashAttack = Box(10);
        m.standAttack = Box(20);
        m.jabAttack = Box(30);
        m.slashGuard2 = Box(40);
    }

}
