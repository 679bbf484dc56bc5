// Stand-in for Unity's renderer-side components (Unity's renderer is not rebuilt here): Camera,
// RenderTexture, Material, Renderer, SpriteRenderer, Light and ParticleSystem hold their values and
// draw nothing; GUI.Label draws nothing; Animator plays the clips the scene gives it, calling their
// events by name on its object at their times, as Unity's animation events do.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public RenderTexture targetTexture;
		/// <summary>
		/// Here aspect is read-only and always the screen's ratio, ignoring targetTexture; Unity's
		/// aspect can be set and follows the render target.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }
		public void Render() { }
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		/// <summary>
		/// The depth argument is dropped here; Unity uses it for the depth buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();
		public Color color = Color.white;
		public void SetTextureOffset(string propertyName, Vector2 offset) { offsets[propertyName] = offset; }
		public Vector2 GetTextureOffset(string propertyName) { return offsets.TryGetValue(propertyName, out Vector2 v) ? v : Vector2.zero; }
	}

	public class Renderer : Component
	{
		Material mat;
		public bool enabled = true;
		public Material material { get { return mat ?? (mat = new Material()); } set { mat = value; } }
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public enum LightShadows { None, Hard, Soft }

	public class Light : Behaviour
	{
		public LightShadows shadows = LightShadows.None;
	}

	public static class GUI
	{
		public static void Label(Rect position, string text) { }
	}

	/// Keeps its particles and their values; nothing is drawn or simulated.
	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Vector3 position;
			public Vector3 velocity;
			public float rotation;
			public float angularVelocity;
			public float startSize;
			public Color startColor;
		}

		Particle[] particles = new Particle[0];
		public int maxParticles = 1000;
		public float startSize = 1f;
		public bool isPlaying { get; private set; }
		public int particleCount { get { return particles.Length; } }

		/// <summary>
		/// Added particles get only startSize, with zero position and velocity, unlike Unity, which
		/// sets them from its modules.
		/// </summary>
		public void Emit(int count)
		{
			int n = Math.Min(maxParticles, particles.Length + count);
			Particle[] grown = new Particle[n];
			Array.Copy(particles, grown, Math.Min(particles.Length, n));
			for (int i = particles.Length; i < n; i++)
				grown[i].startSize = startSize;
			particles = grown;
		}

		public int GetParticles(Particle[] buffer)
		{
			int n = Math.Min(buffer.Length, particles.Length);
			Array.Copy(particles, buffer, n);
			return n;
		}

		public void SetParticles(Particle[] buffer, int size)
		{
			particles = new Particle[Math.Min(Math.Min(size, buffer.Length), maxParticles)];
			Array.Copy(buffer, particles, particles.Length);
		}

		public void Play(bool withChildren = true)
		{
			isPlaying = true;
		}

		public void Pause(bool withChildren = true)
		{
			isPlaying = false;
		}

		/// <summary>
		/// Does the same as Pause here; withChildren is ignored by all three.
		/// </summary>
		public void Stop(bool withChildren = true)
		{
			isPlaying = false;
		}
	}

	/// One animation clip as the scene gives it: its length and its events (time, method, argument).
	public class AnimationClip
	{
		public readonly string name;
		public readonly float length;
		public readonly List<(float time, string method, object arg)> events = new List<(float, string, object)>();

		public AnimationClip(string name, float length)
		{
			this.name = name;
			this.length = length;
		}

		public AnimationClip Event(float time, string method, object arg = null)
		{
			events.Add((time, method, arg));
			return this;
		}
	}

	public class Animator : Behaviour
	{
		readonly Dictionary<int, AnimationClip> triggers = new Dictionary<int, AnimationClip>();
		public AnimationClip defaultClip;
		AnimationClip playing;
		float clipTime;
		int nextEvent;

		/// <summary>
		/// string.GetHashCode varies between .NET processes, unlike Unity's fixed hash.
		/// </summary>
		public static int StringToHash(string name) { return name.GetHashCode(); }

		public void SetClip(string trigger, AnimationClip clip) { triggers[StringToHash(trigger)] = clip; }

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id)
		{
			if (triggers.TryGetValue(id, out AnimationClip clip))
				Play(clip);
		}

		void Play(AnimationClip clip)
		{
			playing = clip;
			clipTime = 0f;
			nextEvent = 0;
		}

		void OnEnable()
		{
			if (defaultClip != null)
				Play(defaultClip);
		}

		void Update()
		{
			if (playing == null)
				return;
			AnimationClip clip = playing;
			clipTime += Time.deltaTime;
			List<(float time, string method, object arg)> due = clip.events.OrderBy(e => e.time).ToList();
			while (playing == clip && nextEvent < due.Count && due[nextEvent].time <= clipTime)
			{
				var e = due[nextEvent++];
				gameObject.SendMessage(e.method, e.arg);
			}
			if (playing == clip && clipTime >= clip.length && nextEvent >= due.Count)
				playing = null;
		}
	}
}
