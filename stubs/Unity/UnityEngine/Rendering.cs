// Stand-in for Unity's rendering: RenderTexture, GL, Renderer/MeshRenderer/ParticleSystemRenderer, ParticleSystem, QualitySettings, Display (plain values, nothing drawn).
using System;

namespace UnityEngine
{
    /// <summary>A render target that holds no pixels. The public constructor lets a scene's field get a blank one.</summary>
    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public void DiscardContents() { }
        public void Release() { }
    }

    public static class GL
    {
        public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
    }

    public static class QualitySettings
    {
        public static int vSyncCount { get; set; } = 1;
    }

    /// <summary>The one display, as big as the default screen.</summary>
    public sealed class Display
    {
        public static Display main { get; } = new Display();
        Display() { }
        public int systemHeight => 1080;
    }

    /// <summary>
    /// A renderer holds a material, as a scene's does (a blank one until set). Reading material makes this renderer its
    /// own copy of the shared one, as in Unity; sharedMaterial is the one that may be shared.
    /// </summary>
    public class Renderer : Component
    {
        Material shared = new Material { name = "Default-Material" };
        Renderer instancedFor;

        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }

        public Material sharedMaterial
        {
            get => shared;
            set { shared = value; instancedFor = null; }
        }

        public Material material
        {
            get
            {
                if (!ReferenceEquals(instancedFor, this) && shared != null)
                {
                    var copy = (Material)shared.Copy();
                    copy.name = shared.name + " (Instance)";
                    shared = copy;
                    instancedFor = this;
                }
                return shared;
            }
            set => sharedMaterial = value;
        }
    }

    public class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }

    /// <summary>Emits nothing: Play is remembered, and the emission module keeps its bursts (none unless set).</summary>
    public sealed class ParticleSystem : Component
    {
        Burst[] bursts = Array.Empty<Burst>();
        internal bool playing;

        public void Play() => playing = true;

        public EmissionModule emission => new EmissionModule(this);

        public struct Burst
        {
            public float count;
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;
            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public Burst GetBurst(int index)
            {
                if (index < 0 || index >= system.bursts.Length) throw new IndexOutOfRangeException($"Burst index {index} is out of range (the system has {system.bursts.Length}).");
                return system.bursts[index];
            }

            /// <summary>Writes a copy, so that a system made by Instantiate keeps its own bursts.</summary>
            public void SetBurst(int index, Burst burst)
            {
                if (index < 0 || index >= system.bursts.Length) throw new IndexOutOfRangeException($"Burst index {index} is out of range (the system has {system.bursts.Length}).");
                var copy = (Burst[])system.bursts.Clone();
                copy[index] = burst;
                system.bursts = copy;
            }
        }
    }
}

// Namespaces the app imports but uses nothing from.
namespace UnityEngine.Rendering { static class Imported { } }
namespace UnityEngine.Serialization { static class Imported { } }
