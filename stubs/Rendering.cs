// Stand-in for Unity's rendering parts, which only keep what the scripts set so the host can show it: Light,
// Renderer, MeshRenderer, LineRenderer, Material, Shader globals, Camera, Animator, SortingGroup, and the render
// pipeline's Volume with its profile's components (ColorCurves).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
        public Color color { get; set; } = Color.white;
    }

    public class Renderer : Behaviour
    {
        Material _material;
        /// <summary>
        /// Reading material when none is set creates a blank Material here, while Unity's getter
        /// returns an instance copied from the renderer's shared material.
        /// </summary>
        public Material material { get => _material ??= new Material(); set => _material = value; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class MeshRenderer : Renderer { }

    public class LineRenderer : Renderer
    {
        Vector3[] _positions = new Vector3[0];
        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool useWorldSpace { get; set; } = true;
        public int positionCount { get => _positions.Length; set => Array.Resize(ref _positions, value); }
        public Vector3[] positions => _positions.ToArray();
        public void SetPositions(Vector3[] points) => Array.Copy(points, _positions, Math.Min(points.Length, _positions.Length));
    }

    public class Material : Object
    {
        public Dictionary<int, Color> colors { get; } = new Dictionary<int, Color>();
        public HashSet<string> keywords { get; } = new HashSet<string>();
        public void EnableKeyword(string keyword) => keywords.Add(keyword);
        public void SetColor(int nameID, Color value) => colors[nameID] = value;
        public override string ToString() => string.Join(", ", keywords.Concat(colors.Values.Select(c => c.ToString())));
    }

    public static class Shader
    {
        static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
        public static Dictionary<string, object> globals { get; } = new Dictionary<string, object>();
        public static int PropertyToID(string name) => _ids.TryGetValue(name, out var id) ? id : _ids[name] = _ids.Count + 1;
        public static void SetGlobalFloat(string name, float value) => globals[name] = value;
        public static void SetGlobalVectorArray(string name, Vector4[] values) => globals[name] = values.ToArray();
        internal static void Reset() => globals.Clear();
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
    }

    public class Animator : Behaviour
    {
        public Dictionary<string, object> parameters { get; } = new Dictionary<string, object>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public void SetTrigger(string name) => parameters[name] = "trigger";
    }
}

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName { get; set; } = "Default";
        public int sortingOrder { get; set; }
    }

    public class Volume : Behaviour
    {
        public VolumeProfile profile { get; set; }
    }

    public class VolumeProfile : ScriptableObject
    {
        public List<VolumeComponent> components { get; } = new List<VolumeComponent>();

        public bool TryGet<T>(out T component) where T : VolumeComponent
        {
            component = components.OfType<T>().FirstOrDefault();
            return component != null;
        }
    }

    public class VolumeComponent : ScriptableObject
    {
        public bool active { get; set; } = true;
    }
}

namespace UnityEngine.Rendering.Universal
{
    public class ColorCurves : VolumeComponent { }
}
