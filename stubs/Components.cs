// Stand-in for Unity's physics, rendering and camera components and for the Unity packages the
// scripts use (UI, Input System, Post Processing), written for this project from what its scripts
// call. Nothing is simulated or drawn: a body keeps the velocity it is given, and the host reports
// contacts.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Rigidbody2D : Component
    {
        public Vector2 linearVelocity;
    }

    public class Collider2D : Component
    {
        public bool isTrigger;
        internal virtual Vector2 Size => Vector2.zero;
        public Bounds bounds => new Bounds(transform.position);
    }

    public class EdgeCollider2D : Collider2D { }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1, 1);
        internal override Vector2 Size => size;
    }

    public class Collision2D
    {
        public Collider2D collider;
        public GameObject gameObject => collider.gameObject;
    }

    public struct LayerMask
    {
        public int value;
    }

    public static class Physics2D
    {
        /// <summary>The colliders on the mask's layers whose box comes within radius of the point.</summary>
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, LayerMask layerMask) =>
            GameObject.live.Where(g => (layerMask.value & 1 << g.layer) != 0)
                .SelectMany(g => g.components.OfType<Collider2D>())
                .Where(c =>
                {
                    float dx = Math.Max(Math.Abs(point.x - c.bounds.center.x) - c.Size.x / 2, 0);
                    float dy = Math.Max(Math.Abs(point.y - c.bounds.center.y) - c.Size.y / 2, 0);
                    return dx * dx + dy * dy <= radius * radius;
                })
                .ToArray();
    }

    public class SpriteRenderer : Component
    {
        /// <summary>This renderer's own material instance.</summary>
        public Material material { get; } = new Material();
        public string sortingLayerName = "Default";
    }

    public class Material
    {
        private readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public void SetFloat(int nameID, float value) => floats[nameID] = value;

        public float GetFloat(int nameID) => floats.GetValueOrDefault(nameID);
    }

    public static class Shader
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();

        public static int PropertyToID(string name) => ids.TryGetValue(name, out int id) ? id : ids[name] = ids.Count;
    }

    public class Camera : Component
    {
        /// <summary>The camera on the object tagged MainCamera.</summary>
        public static Camera main => GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>();
    }
}

namespace UnityEngine.UI
{
    public class Slider : Component
    {
        public float maxValue = 1;
        public float value;
    }
}

namespace UnityEngine.InputSystem
{
    public class Keyboard
    {
        public static Keyboard current { get; } = new Keyboard();
        public KeyControl eKey { get; } = new KeyControl("E");
    }

    /// <summary>Reads the same held keys as Input.</summary>
    public class KeyControl
    {
        private readonly string key;

        internal KeyControl(string key) => this.key = key;

        public bool wasPressedThisFrame => Input.Down(key);
    }
}

namespace UnityEngine.Rendering.PostProcessing
{
    /// <summary>Draws nothing here.</summary>
    public class PostProcessLayer : Component { }

    /// <summary>Draws nothing here.</summary>
    public class PostProcessVolume : Component
    {
        public bool isGlobal;
    }
}
