// Stand-in for the Unity engine's built-in components and assets: Camera, Animator (with placeholder clips and animation events), AudioSource, renderers, colliders, Canvas, Sprite, TextAsset, AudioClip, Material.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Sprite : Object { }

    public class AudioClip : Object { }

    public class TextAsset : Object
    {
        private readonly string m_Text;
        public TextAsset(string text) { m_Text = text ?? ""; }
        public string text => m_Text;
        public override string ToString() => m_Text;
    }

    public class Material : Object
    {
        private readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
        public void SetTextureOffset(string name, Vector2 value) => offsets[name] = value;
    }

    public class ScriptableObject : Object { }

    /// <summary>Orthographic camera; aspect comes from Screen. Camera.main is the first live, active, enabled camera.</summary>
    public sealed class Camera : Behaviour
    {
        [SerializeField] private float m_OrthographicSize = 5f;

        public static Camera main => EngineHost.MainCamera();
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public float aspect => (float)Screen.width / Screen.height;

        internal override void OnAttached() => EngineHost.cameras.Add(this);

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3((position.x - c.x) / (2f * m_OrthographicSize * aspect) + 0.5f,
                               (position.y - c.y) / (2f * m_OrthographicSize) + 0.5f, position.z - c.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            var c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * m_OrthographicSize * aspect,
                               c.y + (position.y - 0.5f) * 2f * m_OrthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            var v = WorldToViewportPoint(position);
            return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) =>
            ViewportToWorldPoint(new Vector3(position.x / Screen.width, position.y / Screen.height, position.z));
    }

    public static class RectTransformUtility
    {
        /// <summary>For a screen-space overlay canvas: the point relative to the rect's world position. Always true.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }

    /// <summary>One animation event of a placeholder clip. time &lt; 0 (the default) means "at the clip's end";
    /// otherwise seconds from the clip's start. Delivered with SendMessage(functionName, stringParameter).</summary>
    public sealed class AnimationEvent
    {
        public float time = -1f;
        public string functionName;
        public string stringParameter;

        public AnimationEvent(string functionName, string stringParameter = null, float time = -1f)
        {
            this.functionName = functionName;
            this.stringParameter = stringParameter;
            this.time = time;
        }
    }

    /// <summary>A placeholder clip: the state it plays for (its name), a length in game seconds and its events.
    /// An asset: shared by every copy of an animator.</summary>
    public sealed class AnimationClip : Object
    {
        public float length { get; set; } = 0.25f;
        public AnimationEvent[] events { get; set; } = new AnimationEvent[0];
    }

    /// <summary>
    /// Plays placeholder clips. SetTrigger(state) on an active, enabled animator that has a clip named state starts
    /// it (replacing any clip still playing, whose remaining events are dropped); its events are delivered in time
    /// order, after all Updates and coroutines of the frame in which they fall due, with SendMessage to the scripts
    /// of this GameObject. Disabling the animator, deactivating its object or Rebind() cancels the clip.
    /// A trigger for a state without a clip does nothing. The host adds clips with AddClip.
    /// </summary>
    public sealed class Animator : Behaviour
    {
        [SerializeField] private List<AnimationClip> m_Clips = new List<AnimationClip>();
        private AnimationClip playing;
        private double startTime;
        private AnimationEvent[] order;
        private int nextEvent, generation;
        internal bool queued;

        /// <summary>Host API: the state whose clip is playing, or null.</summary>
        public string playingState => playing?.name;

        /// <summary>Host API: adds (or replaces) the clip for a state.</summary>
        public void AddClip(string state, float length, params AnimationEvent[] events)
        {
            var clip = new AnimationClip { name = state, length = length, events = events ?? new AnimationEvent[0] };
            m_Clips.RemoveAll(c => c == null || c.name == state);
            m_Clips.Add(clip);
        }

        public void SetTrigger(string name)
        {
            if (!isActiveAndEnabled) return;
            var clip = m_Clips.FirstOrDefault(c => c != null && c.name == name);
            if (clip == null) return;
            playing = clip;
            startTime = EngineHost.time;
            order = clip.events.Where(e => e != null).OrderBy(Due).ToArray();
            nextEvent = 0;
            generation++;
            if (!queued)
            {
                queued = true;
                EngineHost.animators.Add(this);
            }
        }

        /// <summary>Returns to the default state: the playing clip stops and its remaining events are dropped.</summary>
        public void Rebind() => Cancel();

        private void Cancel()
        {
            playing = null;
            generation++;
        }

        private double Due(AnimationEvent e) => e.time < 0f ? playing.length : Math.Min(e.time, playing.length);

        /// <summary>Delivers the events due by now; true while the clip is still playing.</summary>
        internal bool Step(double now)
        {
            while (playing != null && nextEvent < order.Length)
            {
                var e = order[nextEvent];
                if (startTime + Due(e) > now + 1e-6) return true;
                nextEvent++;
                int gen = generation;
                if (!string.IsNullOrEmpty(e.functionName)) gameObject.SendMessage(e.functionName, e.stringParameter);
                if (gen != generation) return playing != null;
                if (destroyed || !isActiveAndEnabled) { Cancel(); return false; }
            }
            if (playing != null && startTime + playing.length <= now + 1e-6) playing = null;
            return playing != null;
        }

        internal override void OnEnabledChanged() { if (!enabled) Cancel(); }
        internal override void OnDeactivated() => Cancel();
        internal override void OnDestroyed() => Cancel();
    }

    public struct AnimatorStateInfo
    {
        private readonly string state;
        public AnimatorStateInfo(string state) { this.state = state; }
        public bool IsName(string name) => state == name;
    }

    /// <summary>Animator state callbacks (nothing in this player calls them).</summary>
    public class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    /// <summary>Plays nothing; records what it is asked to play for the host.</summary>
    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool mute { get => m_Mute; set => m_Mute = value; }
        /// <summary>True from Play() until Stop().</summary>
        public bool isPlaying { get; private set; }

        /// <summary>Host API: every clip passed to Play() or PlayOneShot(), in order.</summary>
        public List<AudioClip> Played { get; } = new List<AudioClip>();

        public void Play()
        {
            isPlaying = true;
            Played.Add(m_Clip);
        }

        public void PlayOneShot(AudioClip clip) => Played.Add(clip);
        public void Stop() => isPlaying = false;
    }

    public sealed class ParticleSystem : Component
    {
        public void Play() { }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
    }

    public sealed class SpriteRenderer : Renderer { }

    public sealed class BoxCollider2D : Behaviour
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;
        public Vector2 size { get => m_Size; set => m_Size = value; }
    }

    /// <summary>A screen-space overlay canvas; its object's transform is a RectTransform.</summary>
    public sealed class Canvas : Behaviour
    {
        internal override void OnAttached() => gameObject.UseRectTransform();
    }
}
