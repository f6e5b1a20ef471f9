// The start: builds the level in code, as the scene would hold it, then plays one frame of 1/60 s
// for each line read from standard input and prints what the scripts did. It does the host's part
// through the Unity stand-in in stubs/.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;
using UnityEngine.UI;

public static class Program
{
    public const float FrameSeconds = 1f / 60;
    public const int ScannableLayer = 8;
    private static readonly string[] backgrounds = { "NearBackground", "FarBackground", "OtherBackground" };

    /// <summary>
    /// Builds the level and returns its objects by name.
    /// </summary>
    public static Dictionary<string, GameObject> BuildLevel()
    {
        var level = new Dictionary<string, GameObject>();
        GameObject Add(string name, string tag = "Untagged", float x = 0, int layer = 0)
        {
            var made = new GameObject(name) { tag = tag, layer = layer };
            made.transform.position = new Vector3(x, 0, 0);
            return level[name] = made;
        }

        var camera = Add("Main Camera", "MainCamera");
        camera.AddComponent<Camera>();
        camera.AddComponent<PostProcessLayer>();
        var volume = Add("PostProcessVolume").AddComponent<PostProcessVolume>();
        volume.isGlobal = true;
        volume.gameObject.AddComponent<PostProcessingDebugger>().postProcessVolume = volume;

        var player = Add("Player", "Player");
        player.AddComponent<Rigidbody2D>();
        player.AddComponent<BoxCollider2D>();
        player.AddComponent<PlayerMovement>().dashCooldownSlider = Add("DashSlider").AddComponent<Slider>();
        var sprite = Add("PlayerSprite");
        sprite.transform.SetParent(player.transform);
        sprite.AddComponent<SpriteRenderer>();
        sprite.AddComponent<SpriteFlip>();

        Add("Ground", "Ground").AddComponent<EdgeCollider2D>();
        Add("WallLeft", "Wall", -3).AddComponent<BoxCollider2D>();
        Add("WallRight", "Wall", 3).AddComponent<BoxCollider2D>();
        Add("Katana", x: 1).AddComponent<BoxCollider2D>().isTrigger = true;
        level["Katana"].AddComponent<PickupKatana>();

        // The serialized fields, set as the inspector would set them
        var scan = Add("ScanEffectManager").AddComponent<ScanEffectManager>();
        void Serialize(string field, object value) =>
            typeof(ScanEffectManager).GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(scan, value);
        Serialize("scannableLayers", new LayerMask { value = 1 << ScannableLayer });
        Serialize("scannedSortingLayer", "Scanned");
        // Scannable within the scan radius, scannable beyond it, and on another layer within it
        float[] xs = { 5, 20, 5 };
        int[] layers = { ScannableLayer, ScannableLayer, 0 };
        for (int i = 0; i < backgrounds.Length; i++)
        {
            var background = Add(backgrounds[i], x: xs[i], layer: layers[i]);
            background.AddComponent<SpriteRenderer>().sortingLayerName = "Background";
            background.AddComponent<BoxCollider2D>();
        }

        var wave = Add("ShockWave");
        wave.AddComponent<SpriteRenderer>();
        wave.AddComponent<ShockWaveManager>();
        return level;
    }

    /// <summary>
    /// Reports the player starting or ceasing to touch another object to both, as the engine would:
    /// a trigger message where the other's collider is a trigger, else a collision.
    /// </summary>
    public static void Touch(GameObject player, GameObject other, bool starts)
    {
        var theirs = other.GetComponent<Collider2D>();
        object Report(Collider2D collider) => theirs.isTrigger ? collider : new Collision2D { collider = collider };
        string message = "On" + (theirs.isTrigger ? "Trigger" : "Collision") + (starts ? "Enter" : "Exit") + "2D";
        player.SendMessage(message, Report(theirs));
        other.SendMessage(message, Report(player.GetComponent<Collider2D>()));
    }

    static void Main()
    {
        var level = BuildLevel();
        var player = level["Player"];
        var body = player.GetComponent<Rigidbody2D>();
        var slider = level["DashSlider"].GetComponent<Slider>();
        var material = level["ShockWave"].GetComponent<SpriteRenderer>().material;
        int frame = 0;
        for (string line; (line = Console.ReadLine()) != null;)
        {
            var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            int times;
            if (words.Count > 0 && int.TryParse(words[0], out times)) words.RemoveAt(0);
            else times = 1;
            foreach (var word in words.Where(w => w[0] == '+' || w[0] == '-'))
            {
                Touch(player, level[word.Substring(1)], word[0] == '+');
            }
            var held = words.Where(w => w[0] != '+' && w[0] != '-').ToArray();
            for (int i = 0; i < times; i++)
            {
                Host.Frame(FrameSeconds, held);
                var velocity = body.linearVelocity;
                Console.WriteLine($"{++frame}: velocity ({velocity.x:0.###}, {velocity.y:0.###})"
                    + $" scale.x {player.transform.localScale.x} timeScale {Time.timeScale} fixedDeltaTime {Time.fixedDeltaTime}"
                    + $" slider {slider.value:0.###} hasKatana {PickupKatana.hasKatana}"
                    + $" layers {string.Join("/", backgrounds.Select(b => level[b].GetComponent<SpriteRenderer>().sortingLayerName))}"
                    + $" wave {material.GetFloat(Shader.PropertyToID("_WaveDistanceFromCenter")):0.###}"
                    + $" radius {material.GetFloat(Shader.PropertyToID("_RadiusHigher")):0.###}");
            }
        }
    }
}
