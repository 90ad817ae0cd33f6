// Stand-in for UnityEngine (Unity 4.x engine): the host's frame loop (added; the start and the tests drive the game with it).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineLoop
	{
		public static float FrameTime = 0.02f;
		internal static readonly List<GameObject> all = new List<GameObject>();
		internal static readonly List<Object> doomed = new List<Object>();
		internal static double time;
		internal static int phase;
		internal static bool inFrame;

		static List<MonoBehaviour> Behaviours() { return all.ToArray().SelectMany(g => g.comps.OfType<MonoBehaviour>()).ToList(); }

		// One frame: finish the web requests in flight, pending Starts, FixedUpdate, Update, invokes and coroutines, LateUpdate, end-of-frame coroutines, then the pending Destroys.
		public static void Step()
		{
			WWW.Settle();
			time += FrameTime;
			phase++;
			inFrame = true;
			var mbs = Behaviours();
			foreach (var m in mbs)
				if (!m._started && m.Live)
				{
					m._started = true;
					if (m.Call(Msg.Start) is IEnumerator e) m.StartCoroutine(e);
				}
			foreach (var m in mbs) if (m._started && m.Live) m.Call(Msg.FixedUpdate);
			foreach (var m in mbs) if (m._started && m.Live) m.Call(Msg.Update);
			foreach (var m in Behaviours()) m.Tick(false);
			foreach (var m in mbs) if (m._started && m.Live) m.Call(Msg.LateUpdate);
			phase++;
			foreach (var m in Behaviours()) m.Tick(true);
			inFrame = false;
			Input.EndFrame();
			while (doomed.Count > 0)
			{
				var o = doomed[0];
				doomed.RemoveAt(0);
				Object.Kill(o);
			}
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++) Step();
		}

		// Steps until the condition holds; returns whether it did.
		public static bool RunUntil(Func<bool> condition, int maxFrames)
		{
			for (int i = 0; i < maxFrames; i++)
			{
				if (condition()) return true;
				Step();
			}
			return condition();
		}

		// For tests: every object gone without callbacks, time 0, PlayerPrefs, level, log callback, Random and platform reset.
		public static void Reset()
		{
			foreach (var g in all)
			{
				g._dead = true;
				foreach (var c in g.comps) c._dead = true;
			}
			all.Clear();
			doomed.Clear();
			time = 0;
			phase = 0;
			inFrame = false;
			PlayerPrefs.prefs.Clear();
			Application.loadedLevelName = null;
			Application.logCallback = null;
			Application.platform = RuntimePlatform.WindowsPlayer;
			Random.rng = new System.Random(Random.Seed);
			Input.ResetInput();
		}
	}
}
