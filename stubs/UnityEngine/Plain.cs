// Stand-in for UnityEngine (Unity 4.x engine): plain parts (rendering, audio, animation, physics, input, textures, attributes).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Animation : Behaviour
	{
		/// <summary>
		/// Always reports success in this stub and plays nothing; Unity returns false when the
		/// named animation cannot be played.
		/// </summary>
		public bool Play(string animation) { return true; }
	}

	public class AnimationEvent { }

	public class RuntimeAnimatorController : Object { }

	public class Animator : Behaviour
	{
		readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();

		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public float speed { get; set; } = 1;
		public bool GetBool(string name) { return bools.TryGetValue(name, out var b) && b; }
		public void SetBool(string name, bool value) { bools[name] = value; }
		/// <summary>
		/// SetTrigger, Play and StopPlayback do nothing in this stub, whereas Unity's Animator acts
		/// on its state machine; only the bools are kept.
		/// </summary>
		public void SetTrigger(string name) { }
		public void Play(string stateName) { }
		public void StopPlayback() { }
	}

	public class AudioClip : Object
	{
		public float length { get; set; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public bool loop { get; set; }
		public float pitch { get; set; } = 1;
		public float volume { get; set; } = 1;
		/// <summary>
		/// Play, PlayDelayed, Stop and PlayClipAtPoint make no sound in this stub, unlike Unity.
		/// </summary>
		public void Play() { }
		public void PlayDelayed(float delay) { }
		public void Stop() { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1) { }
	}

	public class Camera : Behaviour
	{
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000;
		public float fieldOfView { get; set; } = 60;
		public int pixelWidth { get { return Screen.width; } }
		public int pixelHeight { get { return Screen.height; } }

		// Simple mapping: screen height = one world unit at the camera, z = distance along the view.
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			return transform.Point(new Vector3((position.x - pixelWidth / 2f) / pixelHeight, (position.y - pixelHeight / 2f) / pixelHeight, position.z));
		}

		public Ray ScreenPointToRay(Vector3 position)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), transform.rotation * Vector3.forward);
		}
	}

	public class Light : Behaviour
	{
		public float intensity { get; set; } = 1;
	}

	public class Shader : Object
	{
		/// <summary>
		/// Gives a new shader for any name in this stub, unlike Unity, which returns null for a
		/// shader it cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Shader shader { get; set; }
		public int renderQueue { get; set; }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public void SetFloat(string propertyName, float value) { props[propertyName] = value; }
		public float GetFloat(string propertyName) { return props.TryGetValue(propertyName, out var f) ? (float)f : 0; }
		public void SetTexture(string propertyName, Texture texture) { props[propertyName] = texture; }
		public Texture GetTexture(string propertyName) { return props.TryGetValue(propertyName, out var t) ? t as Texture : null; }
	}

	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Bounds bounds { get; set; }
		public Material[] materials { get; set; } = new Material[1];
		public Material material { get { return materials.Length > 0 ? materials[0] : null; } set { materials = new[] { value }; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	// A camera's lens flare layer: a built-in component the game finds by name (GetComponent("FlareLayer")).
	public class FlareLayer : Behaviour { }

	public class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}

	public class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}

	public enum ForceMode { Impulse }

	public class Rigidbody : Component
	{
		public bool isKinematic { get; set; }
		public bool useGravity { get; set; } = true;
		/// <summary>
		/// The force and torque methods are ignored in this stub; Unity applies them to the body.
		/// </summary>
		public void AddForce(Vector3 force) { }
		public void AddTorque(Vector3 torque) { }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { }
		public void AddRelativeTorque(Vector3 torque, ForceMode mode) { }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Emits no particles in this stub.
		/// </summary>
		public void Emit(int count) { }
	}

	public static class Physics
	{
		// Box colliders only, axis-aligned (world bounds from the transform's position and scale); a box holding the ray's origin is not hit, as in Unity.
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask = -5)
		{
			hitInfo = default(RaycastHit);
			float best = distance;
			float[] o = { ray.origin.x, ray.origin.y, ray.origin.z }, d = { ray.direction.x, ray.direction.y, ray.direction.z };
			foreach (var g in EngineLoop.all.ToArray())
			{
				if (!g.activeInHierarchy || (layerMask & (1 << g.layer)) == 0) continue;
				foreach (var comp in g.comps.ToArray())
				{
					if (!(comp is BoxCollider box) || !box.enabled) continue;
					Vector3 c = g.transform.Point(box.center), s = Vector3.Scale(g.transform.Lossy, box.size);
					float[] lo = { c.x - Math.Abs(s.x) / 2, c.y - Math.Abs(s.y) / 2, c.z - Math.Abs(s.z) / 2 };
					float[] hi = { c.x + Math.Abs(s.x) / 2, c.y + Math.Abs(s.y) / 2, c.z + Math.Abs(s.z) / 2 };
					float near = 0, far = best;
					bool inside = true;
					for (int i = 0; i < 3; i++)
					{
						inside &= o[i] >= lo[i] && o[i] <= hi[i];
						if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < lo[i] || o[i] > hi[i]) near = far + 1; continue; }
						float t1 = (lo[i] - o[i]) / d[i], t2 = (hi[i] - o[i]) / d[i];
						near = Math.Max(near, Math.Min(t1, t2));
						far = Math.Min(far, Math.Max(t1, t2));
					}
					if (inside || near > far) continue;
					best = near;
					hitInfo = new RaycastHit { collider = box, point = ray.origin + ray.direction * near };
				}
			}
			return hitInfo.collider != null;
		}
		public static void IgnoreCollision(Collider collider1, Collider collider2) { }
	}

	public enum KeyCode { Backspace, Tab, Escape, Space, Alpha1, Alpha2, Alpha3, G, UpArrow, DownArrow, RightControl, LeftControl, RightAlt, LeftAlt }

	public enum TouchPhase { Began, Moved, Ended }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position, deltaPosition;
		public float deltaTime;
		public TouchPhase phase;
	}

	// No keyboard, mouse or touches, unless the host sets them.
	public static class Input
	{
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		// Host/test side settable: the mouse position, the touches of this frame and the axes ("Mouse X"...).
		public static Vector3 mousePosition { get; set; }
		public static Touch[] touches { get; set; } = new Touch[0];
		public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
		internal static void ResetInput() { mousePosition = Vector3.zero; touches = new Touch[0]; axes.Clear(); inputString = ""; held.Clear(); down.Clear(); }
		// Host/test side settable: the text typed since the last frame.
		public static string inputString { get; set; } = "";
		public static int touchCount { get { return touches.Length; } }
		public static Touch GetTouch(int index) { return touches[index]; }
		public static float GetAxis(string axisName) { return axes.TryGetValue(axisName, out var v) ? v : 0; }
		// Host/test side settable: a key pressed (down in the next frame, held until released) or released.
		public static void SetKey(KeyCode key, bool pressed) { if (pressed) { held.Add(key); down.Add(key); } else held.Remove(key); }
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static void EndFrame() { down.Clear(); }
		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
	}

	public class LightmapData { }

	public class LightProbes : Object { }

	public class LightmapSettings : Object
	{
		public static LightmapData[] lightmaps { get; set; } = new LightmapData[0];
		public static LightProbes lightProbes { get; set; }
	}

	public class RenderSettings : Object
	{
		public static Color ambientLight { get; set; }
		public static Material skybox { get; set; }
	}

	public enum TextAnchor { MiddleLeft, MiddleRight }

	public enum TextureFormat { RGB24 }

	public class Texture : Object { }

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

		public int width { get; }
		public int height { get; }
		public void Apply() { }
		public void ReadPixels(Rect source, int destX, int destY) { }
		/// <summary>
		/// Gives an empty array in this stub; Unity returns the texture encoded as PNG.
		/// </summary>
		public byte[] EncodeToPNG() { return new byte[0]; }
	}

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class RangeAttribute : Attribute
	{
		public RangeAttribute(float min, float max) { }
	}

	// AddComponent adds the required components first (as Unity does).
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type type;

		public RequireComponent(Type requiredComponent) { type = requiredComponent; }
	}
}
