/*
 * Drives a hosted arena scene from typed lines. Build creates the scene, starts the host and joins
 * client 0. Step turns a line into keys, mouse motion, a click, client changes and a frame count,
 * and writes that input into the Keyboard and Mouse before each player-loop frame. Describe reads
 * the result back as text. Joined, which these calls share, tells Step whether a client word
 * switches to an existing client or spawns a new one.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Jankenbots.Prototype;
using LowPolyCharacterCollection3;
using Unity.Cinemachine;
using Unity.Netcode;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.InputSystem.Controls;

/// <summary>
/// Plays the host: builds what the arena scene would hold, starts the network as host (client 0),
/// then runs frames from typed input lines and describes the state after each.
/// </summary>
public static class Arena
{
    /// <summary>Where each client's avatar is placed before it takes its ring spot.</summary>
    public static readonly Vector3 AvatarSpawn = new Vector3(0f, 0f, -8f);

    /// <summary>
    /// Ids of clients that have an avatar: Join adds them, a drop word removes them, and Build
    /// clears them.
    /// </summary>
    private static readonly HashSet<ulong> Joined = new HashSet<ulong>();

    public static void Build(bool followCamera)
    {
        // Clearing the loop, the joined ids and any pending click, and giving fresh input devices,
        // lets Build run again without anything held over from before.
        PlayerLoop.Reset();
        Joined.Clear();
        GUI.Click = null;
        Keyboard.current = new Keyboard();
        Mouse.current = new Mouse();
        new GameObject("NetworkManager").AddComponent<NetworkManager>();

        var bot = new GameObject("Bot");
        var body = bot.AddComponent<Rigidbody>();
        body.mass = 300f;
        body.inertia = 400f;
        bot.AddComponent<NetworkObject>();
        bot.AddComponent<SeatManager>();
        Tread(bot, "Tread_L", TreadPart.Side.Left, -1.5f);
        Tread(bot, "Tread_R", TreadPart.Side.Right, 1.5f);
        new GameObject("StandPoint_0").transform.position = new Vector3(-3f, 0f, 0f);
        new GameObject("StandPoint_1").transform.position = new Vector3(3f, 0f, 0f);

        var cam = new GameObject("Main Camera");
        cam.AddComponent<Camera>();
        cam.AddComponent<FollowCamera>();
        if (!followCamera) cam.AddComponent<CameraDirector>();

        new GameObject("UI").AddComponent<EventSystemEnsurer>();

        NetworkManager.Singleton.StartHost();
        Join(0);
    }

    private static void Tread(GameObject bot, string name, TreadPart.Side side, float x)
    {
        var go = new GameObject(name);
        go.transform.SetParent(bot.transform, false);
        go.transform.position = new Vector3(x, 0f, 0f);
        go.AddComponent<TreadPart>().side = side;
    }

    /// <summary>Client id connects, and its avatar spawns as its player object.</summary>
    private static void Join(ulong id)
    {
        // The joining client becomes the local one, so later lines type its input until another
        // client word changes it.
        NetworkManager.Singleton.LocalClientId = id;
        var go = new GameObject($"Avatar_{id}");
        go.transform.position = AvatarSpawn;
        go.AddComponent<CharacterController>();
        var model = new GameObject("Model");
        model.transform.SetParent(go.transform, false);
        model.AddComponent<Animator>();
        go.AddComponent<NetworkObject>();
        go.AddComponent<OwnerAuthNetworkTransform>();
        go.AddComponent<PlayerAvatar>();
        // Spawned only after every component is on the object, so the spawn reaches PlayerAvatar.
        go.GetComponent<NetworkObject>().SpawnAsPlayerObject(id);
        Joined.Add(id);
    }

    /// <summary>Runs one typed line: its words hold for each of its frames.</summary>
    public static void Step(string line)
    {
        var keys = Keys(Keyboard.current);
        var held = new HashSet<string>();
        Vector2 look = default, scroll = default;
        Vector2? click = null;
        int frames = 1;
        // Words may come in any order. For example "w lshift look=3,0 x10" holds W and left shift
        // with a mouse delta of (3, 0) for ten frames, and an unknown word is reported and
        // skipped.
        foreach (var word in line.Split(' ', StringSplitOptions.RemoveEmptyEntries))
        {
            // A word without '=' has no second part, so ElementAtOrDefault gives null, the parse
            // fails and the word falls through to the checks below.
            string[] kv = word.Split('=', 2);
            if (keys.ContainsKey(word) || word == "rmb") held.Add(word);
            else if (kv[0] == "look" && TryPair(kv, out Vector2 turn)) look = turn;
            else if (kv[0] == "scroll" && float.TryParse(kv.ElementAtOrDefault(1), NumberStyles.Float, CultureInfo.InvariantCulture, out float dy)) scroll = new Vector2(0f, dy);
            else if (kv[0] == "click" && TryPair(kv, out Vector2 at)) click = at;
            else if (kv[0] == "client" && ulong.TryParse(kv.ElementAtOrDefault(1), out ulong id))
            {
                if (Joined.Contains(id)) NetworkManager.Singleton.LocalClientId = id;
                else Join(id);
            }
            else if (kv[0] == "drop" && ulong.TryParse(kv.ElementAtOrDefault(1), out ulong gone))
            {
                // LocalClientId is left unchanged even when the dropped client is the local one.
                // Forgetting the id lets a later client word join it afresh.
                NetworkManager.Singleton.DisconnectClient(gone);
                Joined.Remove(gone);
            }
            else if (word.Length > 1 && word[0] == 'x' && int.TryParse(word.AsSpan(1), out int n) && n > 0) frames = n;
            else Console.Error.WriteLine($"unknown word: {word}");
        }

        // All words are read before the first frame, so client changes and drops apply to every
        // frame of the line wherever they stand in it.
        for (int i = 0; i < frames; i++)
        {
            // Every mapped key is set each frame, so a key not named is released. A named key
            // counts as newly pressed only on the first frame, and only if it was up before.
            foreach (var (key, control) in keys) control.Set(held.Contains(key));
            Mouse.current.rightButton.Set(held.Contains("rmb"));
            Mouse.current.delta.Set(look);
            Mouse.current.scroll.Set(scroll);
            // Look and scroll are repeated on each frame, while a click lands only on the first.
            GUI.Click = i == 0 ? click : null;
            PlayerLoop.RunFrame();
        }
    }

    private static Dictionary<string, KeyControl> Keys(Keyboard kb) => new Dictionary<string, KeyControl>
    {
        ["w"] = kb.wKey, ["a"] = kb.aKey, ["s"] = kb.sKey, ["d"] = kb.dKey, ["e"] = kb.eKey,
        ["q"] = kb.qKey, ["v"] = kb.vKey, ["esc"] = kb.escapeKey, ["lshift"] = kb.leftShiftKey,
        ["rshift"] = kb.rightShiftKey, ["up"] = kb.upArrowKey, ["down"] = kb.downArrowKey,
        ["left"] = kb.leftArrowKey, ["right"] = kb.rightArrowKey,
    };

    private static bool TryPair(string[] kv, out Vector2 v)
    {
        // Set first so that v is fully assigned before its fields are passed as out arguments.
        // Parsing needs exactly two invariant-culture numbers, as in look=1.5,-2.
        v = default;
        string[] p = kv.ElementAtOrDefault(1)?.Split(',') ?? Array.Empty<string>();
        return p.Length == 2 && float.TryParse(p[0], NumberStyles.Float, CultureInfo.InvariantCulture, out v.x)
            && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out v.y);
    }

    /// <summary>The state after a line, as printed.</summary>
    public static string Describe()
    {
        var lines = new List<string> { $"frame {Time.frameCount}  client {NetworkManager.Singleton.LocalClientId}" };
        var bot = GameObject.Find("Bot");
        if (bot != null)
            lines.Add($"  Bot {bot.transform.position} fwd {bot.transform.forward} up {bot.transform.up} vel {bot.GetComponent<Rigidbody>().velocity}");
        foreach (var a in UnityEngine.Object.FindObjectsByType<PlayerAvatar>(FindObjectsSortMode.None).Where(a => a.IsSpawned))
            lines.Add($"  avatar #{a.OwnerClientId} {a.transform.position} seated {(a.IsSeatedLocal ? "yes" : "no")} speed {a.GetComponentInChildren<Animator>().GetFloat("Speed"):F2}");
        var main = Camera.main;
        // The camera reads none when there is no main camera, no brain on it, or no live virtual
        // camera.
        var live = main?.GetComponent<CinemachineBrain>()?.ActiveVirtualCamera;
        lines.Add($"  camera {(live != null ? live.name : "none")} main {main?.transform.position} fwd {main?.transform.forward}");
        lines.Add($"  cursor {Cursor.lockState}{(Cursor.visible ? "" : " hidden")}");
        lines.Add($"  hud {string.Join(" | ", GUI.Drawn)}");
        return string.Join(Environment.NewLine, lines);
    }
}
