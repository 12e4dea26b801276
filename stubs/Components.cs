// Stand-in for Unity's built-in components: cameras, renderers, sprites, text meshes, sound, animation,
// particles and 2D colliders. Nothing is drawn or heard: they keep their values, and time-based ones
// (animation clips, sound clips, particle emission) follow the game's time.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] float m_orthographicSize = 5f;
		public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
	}

	public class Canvas : Behaviour
	{
		[SerializeField] Camera m_worldCamera;
		public Camera worldCamera { get { return m_worldCamera; } set { m_worldCamera = value; } }
	}

	public class Sprite : Object
	{
		internal Vector2 m_size;
	}

	public class Material : Object
	{
		public Vector2 mainTextureOffset { get; set; }
	}

	public class Renderer : Component
	{
		[SerializeField] bool m_enabled = true;
		Material m_material;

		public bool enabled { get { return m_enabled; } set { m_enabled = value; } }
		public Material material { get { return m_material ?? (m_material = new Material()); } set { m_material = value; } }
		/// <summary>
		/// The base renderer here always reports a zero size, whereas Unity's bounds cover the
		/// rendered object in world space.
		/// </summary>
		public virtual Bounds bounds => new Bounds(Vector3.zero);
	}

	public class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_sprite;
		[SerializeField] Color m_color = Color.white;
		[SerializeField] bool m_flipX;

		public Sprite sprite { get { return m_sprite; } set { m_sprite = value; } }
		public Color color { get { return m_color; } set { m_color = value; } }
		public bool flipX { get { return m_flipX; } set { m_flipX = value; } }

		public override Bounds bounds
		{
			get
			{
				// Only a size is kept: the sprite's size times the absolute lossy scale, so a 2×1
				// sprite at scale (-3, 2) gives 6×2. Rotation and position are ignored, while
				// Unity's bounds also have a centre at the object's world position.
				Vector3 size = m_sprite == null ? Vector3.zero : (Vector3)m_sprite.m_size;
				Vector3 scale = transform.lossyScale;
				return new Bounds(new Vector3(Math.Abs(size.x * scale.x), Math.Abs(size.y * scale.y), 0));
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		readonly List<Vector3> m_positions = new List<Vector3>();

		public int positionCount
		{
			get { return m_positions.Count; }
			set
			{
				while (m_positions.Count < value) m_positions.Add(Vector3.zero);
				m_positions.RemoveRange(value, m_positions.Count - value);
			}
		}
		public void SetPosition(int index, Vector3 position) { m_positions[index] = position; }
	}

	public class TextMesh : Component
	{
		[SerializeField] string m_text = "";
		[SerializeField] Color m_color = Color.white;
		[SerializeField] int m_fontSize;

		public string text { get { return m_text; } set { m_text = value; } }
		public Color color { get { return m_color; } set { m_color = value; } }
		public int fontSize { get { return m_fontSize; } set { m_fontSize = value; } }
	}

	public sealed class AudioClip : Object
	{
		internal float m_length;
		public float length => m_length;
	}

	/// <summary>Plays its clip for the clip's length (with loop, until stopped), in game time.</summary>
	public class AudioSource : Behaviour
	{
		[SerializeField] AudioClip m_clip;
		[SerializeField] float m_volume = 1f;
		[SerializeField] bool m_loop;
		bool m_playing, m_paused;
		float m_started, m_pausedAt;

		public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
		public float volume { get { return m_volume; } set { m_volume = Mathf.Clamp01(value); } }
		public bool loop { get { return m_loop; } set { m_loop = value; } }
		public bool isPlaying => m_playing && !m_paused && m_clip != null && (m_loop || Time.time - m_started < m_clip.length);

		public void Play()
		{
			if (m_paused)
			{
				m_started += Time.time - m_pausedAt;
			}
			else
			{
				m_started = Time.time;
			}
			m_playing = true;
			m_paused = false;
		}

		public void Pause()
		{
			if (m_playing && !m_paused)
			{
				m_paused = true;
				m_pausedAt = Time.time;
			}
		}

		public void UnPause() { if (m_paused) Play(); }
		public void Stop() { m_playing = m_paused = false; }
	}

	public sealed class AnimationClip : Object
	{
		internal float m_length;
		public float length => m_length;
	}

	public sealed class AnimationState
	{
		internal AnimationClip m_clip;
		internal bool m_playing;
		public float time;
		public float speed = 1f;
		public float length => m_clip.length;
	}

	/// <summary>Plays the clips it has, each for its length at its state's speed; a clip it lacks does not play.</summary>
	public class Animation : Behaviour, ITicking
	{
		[SerializeField] List<AnimationClip> m_clips = new List<AnimationClip>();
		readonly Dictionary<string, AnimationState> m_states = new Dictionary<string, AnimationState>();

		public void AddClip(AnimationClip clip, string newName)
		{
			m_clips.Add(clip.name == newName ? clip : Host.AnimationClip(newName, clip.length));
		}

		public AnimationState this[string name]
		{
			get
			{
				if (!m_states.TryGetValue(name, out AnimationState state))
				{
					AnimationClip clip = m_clips.Find(c => c.name == name);
					if (clip == null)
					{
						return null;
					}
					state = m_states[name] = new AnimationState { m_clip = clip };
				}
				return state;
			}
		}

		public bool Play(string name)
		{
			AnimationState state = this[name];
			if (state == null)
			{
				return false;
			}
			Stop();
			state.time = 0;
			state.m_playing = true;
			return true;
		}

		public void Blend(string name)
		{
			AnimationState state = this[name];
			if (state != null && !state.m_playing)
			{
				state.time = 0;
				state.m_playing = true;
			}
		}

		public void Stop()
		{
			foreach (AnimationState state in m_states.Values)
			{
				state.m_playing = false;
			}
		}

		public void Stop(string name)
		{
			AnimationState state = this[name];
			if (state != null)
			{
				state.m_playing = false;
			}
		}

		public bool IsPlaying(string name) => this[name] != null && this[name].m_playing;

		public bool isPlaying
		{
			get
			{
				foreach (AnimationState state in m_states.Values)
				{
					if (state.m_playing)
					{
						return true;
					}
				}
				return false;
			}
		}

		void ITicking.Tick(float deltaTime)
		{
			if (!m_enabled)
			{
				return;
			}
			foreach (AnimationState state in m_states.Values)
			{
				if (state.m_playing)
				{
					state.time += deltaTime * state.speed;
					// A state stops once its time passes the clip length, because there is no wrap
					// mode here, while Unity keeps playing a clip whose wrapMode is Loop.
					state.m_playing = state.time < state.length;
				}
			}
		}
	}

	public enum ParticleSystemCurveMode { Constant, Curve, TwoCurves, TwoConstants }

	/// <summary>Emits at its rate while playing; particles live a few seconds.</summary>
	public class ParticleSystem : Component
	{
		const float Lifetime = 3f;

		[SerializeField] MinMaxCurve m_rate = new MinMaxCurve(10f);
		bool m_playing;
		float m_started, m_stopped;

		public bool isPlaying => m_playing;
		public EmissionModule emission => new EmissionModule(this);

		public int particleCount
		{
			get
			{
				// The count is estimated as rate times the seconds of emission within the last
				// three seconds: rate 10 while playing for 5 s gives 30. Unity counts the
				// particles actually alive.
				float from = Math.Max(m_started, Time.time - Lifetime), to = m_playing ? Time.time : m_stopped;
				return to > from ? (int)(m_rate.constantMax * (to - from)) : 0;
			}
		}

		public void Play()
		{
			if (!m_playing)
			{
				m_playing = true;
				m_started = Time.time;
			}
		}

		public void Stop()
		{
			if (m_playing)
			{
				m_playing = false;
				m_stopped = Time.time;
			}
		}

		public struct EmissionModule
		{
			readonly ParticleSystem m_system;
			internal EmissionModule(ParticleSystem system) { m_system = system; }
			public MinMaxCurve rateOverTime { get { return m_system.m_rate; } set { m_system.m_rate = value; } }
		}

		[Serializable]
		public struct MinMaxCurve
		{
			public ParticleSystemCurveMode mode;
			public float constantMin, constantMax;
			public MinMaxCurve(float constant) { mode = ParticleSystemCurveMode.Constant; constantMin = constantMax = constant; }
		}
	}

	public class Collider2D : Behaviour { }

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_radius = 0.5f;
		public float radius { get { return m_radius; } set { m_radius = value; } }
	}

	public class Rigidbody2D : Component { }
}
