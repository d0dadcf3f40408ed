// Stand-in for Unity's animation types (Animation, AnimationClip, AnimationEvent, Animator,
// AnimationCurve) and ParticleSystem. An Animation plays the clips that its prefab declares (each a
// name, a length and events of a time and a function; nothing is drawn): Play starts a clip, which
// advances with the frames' time, sends each event's function to its object when its time is
// reached, and stops at its length. The default clip plays when the component is enabled, if it
// plays automatically. It is a MonoBehaviour here so that the frames reach it. No particles exist:
// a particle system that is told to play is done at once; an Animator keeps its parameters and
// current state. AnimationCurve evaluates its keys as Unity does.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	[Serializable]
	public class AnimationEvent
	{
		public float time;
		public string functionName;
	}

	public class AnimationClip : Object
	{
		public float length;
		public AnimationEvent[] events = new AnimationEvent[0];
	}

	public class AnimationState
	{
		internal AnimationClip clip;
		internal float time;
		internal bool playing;

		public string name { get { return clip.name; } }

		public float normalizedTime
		{
			get { return clip.length > 0f ? time / clip.length : 0f; }
			set { time = value * clip.length; }
		}
	}

	public class Animation : MonoBehaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		[SerializeField] AnimationClip[] animations = new AnimationClip[0];
		List<AnimationState> states;

		List<AnimationState> States
		{
			get
			{
				if (states == null)
				{
					states = new List<AnimationState>();
					foreach (var c in animations.Concat(new[] { clip }))
						if (c != null && !states.Any(s => s.name == c.name)) states.Add(new AnimationState { clip = c });
				}
				return states;
			}
		}

		public bool isPlaying { get { return States.Any(s => s.playing); } }

		public bool Play() { return clip != null && Play(clip.name); }

		// Starts the clip of that name (one already playing goes on) and stops the others.
		public bool Play(string animation)
		{
			var state = States.FirstOrDefault(s => s.name == animation);
			if (state == null) return false;
			foreach (var s in States) if (s != state) s.playing = false;
			if (!state.playing) state.time = 0f;
			state.playing = true;
			return true;
		}

		public void Rewind() { foreach (var s in States) s.time = 0f; }

		public IEnumerator GetEnumerator() { return States.GetEnumerator(); }

		void OnEnable()
		{
			if (playAutomatically) Play();
		}

		void OnDisable()
		{
			foreach (var s in States) s.playing = false;
		}

		// Sends the events whose time the clip passes in this frame; at its length the clip stops.
		void Update()
		{
			foreach (var s in States.ToArray())
			{
				if (!s.playing) continue;
				float from = s.time;
				s.time += Time.deltaTime;
				foreach (var e in s.clip.events)
					if ((e.time > from || (from == 0f && e.time == 0f)) && e.time <= s.time) gameObject.SendMessage(e.functionName);
				if (s.time >= s.clip.length)
				{
					s.playing = false;
					s.time = 0f;
				}
			}
		}
	}

	public struct AnimatorStateInfo
	{
		internal int fullPathHash;
		internal int shortNameHash;

		public bool IsName(string name)
		{
			int h = Animator.StringToHash(name);
			return h == fullPathHash || h == shortNameHash;
		}
	}

	public class Animator : Behaviour
	{
		const string BaseLayer = "Base Layer";
		readonly Dictionary<int, object> parameters = new Dictionary<int, object>();
		string stateName = "";

		// A CRC-32 of the name: the same name always gives the same id.
		public static int StringToHash(string name)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name))
			{
				crc ^= b;
				for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			return (int)~crc;
		}

		public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }
		public void SetTrigger(int id) { parameters[id] = true; }
		public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }
		public void ResetTrigger(int id) { parameters[id] = false; }
		public void SetBool(string name, bool value) { parameters[StringToHash(name)] = value; }
		public void SetBool(int id, bool value) { parameters[id] = value; }
		public void SetFloat(string name, float value) { parameters[StringToHash(name)] = value; }
		public void SetFloat(int id, float value) { parameters[id] = value; }
		public void SetInteger(string name, int value) { parameters[StringToHash(name)] = value; }
		public void SetInteger(int id, int value) { parameters[id] = value; }

		public void Play(string stateName) { Play(stateName, -1); }

		public void Play(string stateName, int layer)
		{
			this.stateName = stateName.StartsWith(BaseLayer + ".") ? stateName.Substring(BaseLayer.Length + 1) : stateName;
		}

		public string GetLayerName(int layerIndex) { return BaseLayer; }

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex)
		{
			return new AnimatorStateInfo { fullPathHash = StringToHash(BaseLayer + "." + stateName), shortNameHash = StringToHash(stateName) };
		}
	}

	[Serializable]
	public struct Keyframe
	{
		public float time;
		public float value;
		public float inTangent;
		public float outTangent;

		public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }

		public Keyframe(float time, float value, float inTangent, float outTangent)
		{
			this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent;
		}
	}

	// Keys joined by cubic Hermite segments; before the first key and after the last the end value holds.
	[Serializable]
	public class AnimationCurve
	{
		[SerializeField] Keyframe[] m_Keys;

		public AnimationCurve(params Keyframe[] keys) { m_Keys = keys ?? new Keyframe[0]; }

		public Keyframe[] keys { get { return (Keyframe[])m_Keys.Clone(); } set { m_Keys = (Keyframe[])value.Clone(); } }

		public static AnimationCurve Linear(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			float slope = timeEnd != timeStart ? (valueEnd - valueStart) / (timeEnd - timeStart) : 0f;
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, slope), new Keyframe(timeEnd, valueEnd, slope, 0f));
		}

		public static AnimationCurve EaseInOut(float timeStart, float valueStart, float timeEnd, float valueEnd)
		{
			return new AnimationCurve(new Keyframe(timeStart, valueStart, 0f, 0f), new Keyframe(timeEnd, valueEnd, 0f, 0f));
		}

		public float Evaluate(float time)
		{
			if (m_Keys.Length == 0) return 0f;
			if (time <= m_Keys[0].time) return m_Keys[0].value;
			for (int i = 1; i < m_Keys.Length; i++)
			{
				var a = m_Keys[i - 1]; var b = m_Keys[i];
				if (time > b.time) continue;
				float dt = b.time - a.time;
				if (dt <= 0f) return b.value;
				float t = (time - a.time) / dt, t2 = t * t, t3 = t2 * t;
				return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent
					+ (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
			}
			return m_Keys[m_Keys.Length - 1].value;
		}
	}

	public class ParticleSystem : Component
	{
		public struct Particle
		{
			public Color32 startColor { get; set; }
			public float lifetime { get; set; }
			public float startLifetime { get; set; }
		}

		public Color startColor = Color.white;

		// Nothing is emitted: no particle is ever alive.
		public int particleCount { get { return 0; } }

		public void Play() { }

		public bool IsAlive() { return false; }

		public int GetParticles(Particle[] particles) { return 0; }

		public void SetParticles(Particle[] particles, int size) { }
	}
}
