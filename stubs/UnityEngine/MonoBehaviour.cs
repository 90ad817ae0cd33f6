// Stand-in for UnityEngine (Unity 4.x engine): MonoBehaviour (lifecycle by reflection, coroutines, Invoke), yield instructions.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	internal enum Msg { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy }

	public class MonoBehaviour : Behaviour
	{
		internal bool _awoke, _started;
		internal List<Coroutine> _cos = new List<Coroutine>();
		internal List<KeyValuePair<string, double>> _invokes = new List<KeyValuePair<string, double>>();

		static readonly Dictionary<Type, MethodInfo[]> msgCache = new Dictionary<Type, MethodInfo[]>();

		// A method by name with that many parameters, any visibility, declared here or in a base class.
		static MethodInfo Find(Type type, string name, int argc)
		{
			for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == argc) return m;
			return null;
		}

		internal object Call(Msg msg)
		{
			var type = GetType();
			if (!msgCache.TryGetValue(type, out var ms))
				msgCache[type] = ms = Enum.GetNames(typeof(Msg)).Select(n => Find(type, n, 0)).ToArray();
			return Call(ms[(int)msg]);
		}

		// Exceptions are logged and do not stop the frame loop (as in Unity).
		internal object Call(MethodInfo m, params object[] args)
		{
			if (m == null) return null;
			try { return m.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null); }
			catch (Exception e) { Debug.LogError(e); return null; }
		}

		internal void Fresh()
		{
			_awoke = _started = false;
			_cos = new List<Coroutine>();
			_invokes = new List<KeyValuePair<string, double>>();
		}

		internal void Activate()
		{
			if (!_awoke) { _awoke = true; Call(Msg.Awake); }
			if (enabled && !_dead) Call(Msg.OnEnable);
		}

		internal void Deactivate()
		{
			if (_awoke && enabled) Call(Msg.OnDisable);
			StopAllCoroutines();
		}

		internal bool Live { get { return !_dead && _awoke && enabled && _go.activeInHierarchy; } }

		// Runs the iterator now up to its first yield.
		public Coroutine StartCoroutine(IEnumerator routine) { return Begin(routine, null); }

		public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

		public Coroutine StartCoroutine(string methodName, object value)
		{
			var m = Find(GetType(), methodName, value == null ? 0 : 1);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Begin(Call(m, value == null ? null : new[] { value }) as IEnumerator, methodName);
		}

		Coroutine Begin(IEnumerator routine, string name)
		{
			if (routine == null) return null;
			if (!_go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + _go.name + "' is inactive!");
				return null;
			}
			var c = new Coroutine { name = name };
			c.stack.Push(routine);
			_cos.Add(c);
			c.Run();
			if (c.done) _cos.Remove(c);
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in _cos.Where(c => c.name == methodName).ToArray()) { c.done = true; _cos.Remove(c); }
		}

		public void StopAllCoroutines()
		{
			foreach (var c in _cos) c.done = true;
			_cos.Clear();
		}

		public void Invoke(string methodName, float time)
		{
			_invokes.Add(new KeyValuePair<string, double>(methodName, EngineLoop.time + time));
		}

		public void CancelInvoke() { _invokes.Clear(); }
		public void CancelInvoke(string methodName) { _invokes.RemoveAll(i => i.Key == methodName); }

		// Due invokes, then coroutines whose wait is over (eof: the end-of-frame pass).
		internal void Tick(bool eof)
		{
			if (!eof)
				foreach (var i in _invokes.ToArray())
					if (_invokes.Contains(i) && EngineLoop.time >= i.Value - 1e-5)
					{
						_invokes.Remove(i);
						// A method that is not found is skipped silently here, while Unity logs an
						// error that the invoked method couldn't be called.
						Call(Find(GetType(), i.Key, 0));
					}
			if (_dead || !_go.activeInHierarchy) return;
			foreach (var c in _cos.ToArray())
			{
				if (c.done || !c.Ready(eof)) continue;
				c.Run();
				if (c.done) _cos.Remove(c);
			}
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal string name;
		internal bool done;
		object wait;
		int stamp;
		double until;

		internal Coroutine() { }

		internal bool Ready(bool eof)
		{
			if (stamp >= EngineLoop.phase || eof != (wait is WaitForEndOfFrame)) return false;
			if (wait is WaitForSeconds) return EngineLoop.time >= until - 1e-5;
			if (wait is WWW w) return w.isDone;
			if (wait is AsyncOperation a) return a.isDone;
			if (wait is Coroutine c) return c.done;
			return true;
		}

		// Steps the innermost iterator until it yields something to wait for; nested IEnumerators run as sub-coroutines.
		internal void Run()
		{
			while (!done)
			{
				var top = stack.Peek();
				bool more;
				try { more = top.MoveNext(); }
				catch (Exception e) { Debug.LogError(e); done = true; return; }
				if (done) return;
				if (!more)
				{
					stack.Pop();
					done = stack.Count == 0;
					continue;
				}
				if (top.Current is IEnumerator sub) { stack.Push(sub); continue; }
				wait = top.Current;
				stamp = EngineLoop.phase;
				if (wait is WaitForSeconds s) until = EngineLoop.time + s.seconds;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float seconds;

		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
}
