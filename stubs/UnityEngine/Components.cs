// Stand-in for the Unity engine's built-in components (animation, meshes, rendering, particles, audio,
// cameras, UI, navigation, events): no renderer, sound or navmesh here, only the state the scripts set and
// read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animator : Behaviour
    {
        readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool v) && v;
        /// <summary>A trigger reads back as true until the state machine would consume it.</summary>
        public void SetTrigger(string name) => parameters[name] = true;
    }

    public class Mesh : Object
    {
        Vector3[] verts = new Vector3[0];
        /// <summary>A copy, as the engine gives.</summary>
        public Vector3[] vertices { get => (Vector3[])verts.Clone(); set => verts = (Vector3[])value.Clone(); }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
        bool ownMesh;
        /// <summary>The first read gives this filter its own copy of the shared mesh.</summary>
        public Mesh mesh
        {
            get
            {
                if (!ownMesh && sharedMesh != null) sharedMesh = (Mesh)sharedMesh.CloneAsset();
                ownMesh = true;
                return sharedMesh;
            }
            set { sharedMesh = value; ownMesh = true; }
        }
    }

    public class Material : Object { }

    public class Renderer : Component
    {
        public bool enabled = true;
        public Material material;
    }

    public class MeshRenderer : Renderer { }

    public class SkinnedMeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public float volume = 1f;
        public bool mute;
        public AudioClip clip;
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f) => Debug.Log("Sound: " + clip.name);
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                foreach (var o in Engine.objects)
                    if (!o.destroyed && o.activeInHierarchy && o.tag == "MainCamera" && o.GetComponent<Camera>() is Camera c && c.enabled) return c;
                return null;
            }
        }
    }

    public class Canvas : Behaviour { }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public float fillAmount = 1f;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.AI
{
    /// <summary>Moves straight toward its destination at speed while not stopped; there is no navmesh.</summary>
    public class NavMeshAgent : MonoBehaviour
    {
        public float speed = 3.5f;
        public bool isStopped;
        public Vector3 destination { get; private set; }
        bool hasPath;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            hasPath = true;
            return true;
        }

        void Update()
        {
            if (hasPath && !isStopped)
                transform.position = Vector3.MoveTowards(transform.position, destination, speed * Time.deltaTime);
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    [System.Serializable]
    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => listeners.Add(call);
        public void Invoke() => listeners.ForEach(l => l());
    }
}
