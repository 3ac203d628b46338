// The start's commands, one a line: frames N · call <path> <method> [args] · set <path or
// Resources:path> <field> <value> · tap x y · drag x1 y1 x2 y2 · hold x y seconds · scroll delta ·
// back · show [path] · quit. A path is object names joined by '/' from a scene root; `name#2` is the third
// child of that name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;

public static class Commands
{
	const BindingFlags Any = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.DeclaredOnly;

	// Runs one command line; false once the game is to end (quit, or Application.Quit).
	public static bool Run(string line, TextWriter output)
	{
		string[] a = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (a.Length == 0 ? "" : a[0])
			{
				case "": break;
				case "frames": Frames(int.Parse(a[1])); break;
				case "call": Call(Find(a[1]), a[2], a.Skip(3).ToArray(), output); break;
				case "set": SetField(a[1], a[2], string.Join(" ", a.Skip(3))); break;
				case "tap": Pointer(Point(a, 1), Point(a, 1), 0); break;
				case "drag": Pointer(Point(a, 1), Point(a, 3), 10); break;
				case "hold": Pointer(Point(a, 1), Point(a, 1), (int)(float.Parse(a[3], CultureInfo.InvariantCulture) * 60)); break;
				case "back": EngineHost.PressKey(KeyCode.Escape); Frames(1); break;
				case "scroll": EngineHost.SetScroll(float.Parse(a[1], CultureInfo.InvariantCulture)); Frames(1); break;
				case "show": Show(a.Length > 1 ? Find(a[1]) : null, output); break;
				case "quit": return false;
				default: output.WriteLine("unknown command: " + a[0]); break;
			}
		}
		catch (Exception e)
		{
			// A fault of the game's code shows its stack; a mistyped command only its message.
			bool game = e is TargetInvocationException && e.InnerException != null;
			output.WriteLine("error: " + (game ? e.InnerException.ToString() : e is ArgumentException || e is FormatException || e is IndexOutOfRangeException ? e.Message : e.ToString()));
		}
		return !EngineHost.QuitRequested;
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count && !EngineHost.QuitRequested; i++)
		{
			EngineHost.Frame();
		}
	}

	static Vector3 Point(string[] a, int i)
	{
		return new Vector3(float.Parse(a[i], CultureInfo.InvariantCulture), float.Parse(a[i + 1], CultureInfo.InvariantCulture), 0f);
	}

	// Pointer down for a frame, held over `steps` frames moving from `from` to `to`, then up.
	static void Pointer(Vector3 from, Vector3 to, int steps)
	{
		EngineHost.SetPointer(from, true);
		Frames(1);
		for (int i = 1; i <= steps; i++)
		{
			EngineHost.SetPointer(Vector3.Lerp(from, to, (float)i / steps), true);
			Frames(1);
		}
		EngineHost.SetPointer(to, false);
		Frames(1);
	}

	public static GameObject Find(string path)
	{
		IEnumerable<GameObject> level = EngineHost.SceneRoots();
		GameObject found = null;
		foreach (string part in path.Split('/'))
		{
			int hash = part.LastIndexOf('#');
			string name = hash > 0 ? part.Substring(0, hash) : part;
			found = level.Where(g => g.name == name).Skip(hash > 0 ? int.Parse(part.Substring(hash + 1)) : 0).FirstOrDefault();
			if (found == null)
			{
				throw new ArgumentException("no object " + path);
			}
			level = Children(found);
		}
		return found;
	}

	static IEnumerable<GameObject> Children(GameObject go)
	{
		return Enumerable.Range(0, go.transform.childCount).Select(i => go.transform.GetChild(i).gameObject).ToArray();
	}

	static Component[] Components(GameObject go)
	{
		return go.GetComponentsInChildren<Component>(true).Where(c => c.gameObject == go).ToArray();
	}

	// The method, public or not, of the first component that has one taking these arguments; the
	// arguments are parsed to the parameters' types, missing optional ones take their defaults.
	static void Call(GameObject go, string method, string[] args, TextWriter output)
	{
		foreach (Component c in Components(go))
		{
			for (Type t = c.GetType(); t != null; t = t.BaseType)
			{
				MethodInfo m = t.GetMethods(Any).FirstOrDefault(x => x.Name == method && !x.IsGenericMethodDefinition
					&& x.GetParameters().Length >= args.Length && x.GetParameters().Count(p => !p.IsOptional) <= args.Length);
				if (m != null)
				{
					object result = m.Invoke(m.IsStatic ? null : c, m.GetParameters().Select((p, i) => i < args.Length ? Parse(args[i], p.ParameterType) : p.DefaultValue).ToArray());
					if (m.ReturnType != typeof(void))
					{
						output.WriteLine(result ?? "null");
					}
					return;
				}
			}
		}
		throw new ArgumentException("no method " + method + " on " + go.name);
	}

	// The inspector: sets the field on the first component (or the asset) that has it, then runs
	// its OnValidate.
	static void SetField(string path, string field, string value)
	{
		IEnumerable<object> targets = path.StartsWith("Resources:") ? new[] { Asset(path.Substring(10)) } : Components(Find(path));
		foreach (object target in targets)
		{
			FieldInfo f = Scenes.Field(target.GetType(), field);
			if (f != null)
			{
				f.SetValue(target, Parse(value, f.FieldType));
				MethodInfo validate = target.GetType().GetMethod("OnValidate", Any);
				if (validate != null)
				{
					validate.Invoke(target, null);
				}
				return;
			}
		}
		throw new ArgumentException("no field " + field + " on " + path);
	}

	// A data asset: the one the game holds (GameLogic's loaded assets), else loaded by its class name.
	static object Asset(string path)
	{
		foreach (PropertyInfo p in typeof(GameLogic).GetProperties(BindingFlags.Public | BindingFlags.Static))
		{
			ScriptableObject asset = p.GetValue(null) as ScriptableObject;
			if (asset != null && asset.name == path)
			{
				return asset;
			}
		}
		Type type = typeof(GameLogic).Assembly.GetTypes().FirstOrDefault(t => t.Name == path.Substring(path.LastIndexOf('/') + 1));
		if (type == null)
		{
			throw new ArgumentException("no asset " + path);
		}
		return Resources.Load(path, type);
	}

	static object Parse(string s, Type type)
	{
		if (type.IsEnum)
		{
			return Enum.Parse(type, s, true);
		}
		if (type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
		{
			GameObject go = Find(s);
			return type == typeof(GameObject) ? go : Components(go).First(type.IsInstanceOfType);
		}
		if (typeof(UnityEngine.Object).IsAssignableFrom(type))
		{
			return Resources.Load(s, type) ?? throw new ArgumentException("no asset " + s);
		}
		if (type == typeof(Vector3))
		{
			float[] v = s.Split(',').Select(x => float.Parse(x, CultureInfo.InvariantCulture)).ToArray();
			return new Vector3(v[0], v[1], v[2]);
		}
		return Convert.ChangeType(s, type, CultureInfo.InvariantCulture);
	}

	// The console picture of the screen: active objects as an indented tree, with label and text texts,
	// toggle and bar values.
	static void Show(GameObject go, TextWriter output)
	{
		foreach (GameObject g in go != null ? new[] { go } : EngineHost.SceneRoots())
		{
			Print(g, 0, output, go != null);
		}
	}

	static void Print(GameObject go, int depth, TextWriter output, bool always)
	{
		if (!go.activeSelf && !always)
		{
			return;
		}
		string line = new string(' ', 2 * depth) + go.name;
		UILabel label = go.GetComponent<UILabel>();
		UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
		UIToggle toggle = go.GetComponent<UIToggle>();
		UIProgressBar bar = go.GetComponent<UIProgressBar>();
		if (label != null || text != null)
		{
			line += " \"" + (label != null ? label.text : text.text).Replace("\n", "\\n") + "\"";
		}
		if (toggle != null)
		{
			line += toggle.value ? " [x]" : " [ ]";
		}
		if (bar != null)
		{
			line += " " + bar.value.ToString("0.##", CultureInfo.InvariantCulture);
		}
		output.WriteLine(go.activeSelf ? line : line + " (inactive)");
		foreach (GameObject child in Children(go))
		{
			Print(child, depth + 1, output, false);
		}
	}
}
