// The scripted input of a run: timed actions that Play turns into the pointer, keys and clicks Unity would get.
//   T click NAME [#N]       a click on the active object of that name (button, pointer handler or event trigger);
//                           #N: the N-th active object of that name
//   T type NAME TEXT        the text typed into the input field of that name
//   T tap X Y               a press and release at that screen point
//   T hold X Y SECONDS      a press held there
//   T drag X1 Y1 X2 Y2 S    a press moved from the first point to the second over S seconds, then released
//   T key KEYCODE           a key press (Escape, Space, ...)
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Play
{
	public class ScriptInput
	{
		class Action { public float time, duration; public string kind; public string[] args; }
		readonly List<Action> actions = new List<Action>();
		Action pointer;
		bool pressed;

		/// <summary>
		/// Split on ';'. Blank pieces and pieces starting with '#' are dropped. Every action needs
		/// at least a time and a kind.
		/// </summary>
		public static ScriptInput Parse(string script)
		{
			var input = new ScriptInput();
			foreach (string line in script.Split(';').Select(l => l.Trim()).Where(l => l != "" && !l.StartsWith("#")))
			{
				string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length < 2) throw new FormatException("script action needs a time and a kind: " + line);
				var a = new Action { time = N(parts[0]), kind = parts[1], args = parts.Skip(2).ToArray() };
				// Worked out before the kind check. A hold or drag with too few arguments throws
				// IndexOutOfRangeException, not FormatException. A tap lasts 0.05 s.
				a.duration = a.kind == "hold" ? N(a.args[2]) : a.kind == "drag" ? N(a.args[4]) : a.kind == "tap" ? 0.05f : 0;
				if (!new[] { "click", "type", "tap", "hold", "drag", "key" }.Contains(a.kind)) throw new FormatException("unknown script action: " + line);
				input.actions.Add(a);
			}
			// List.Sort is not stable, so actions with the same time may run in any order.
			input.actions.Sort((x, y) => x.time.CompareTo(y.time));
			return input;
		}

		static float N(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

		// The active object of that name; a last argument "#N" picks the N-th of that name (in creation order).
		static GameObject Find(string[] args)
		{
			int n = 1;
			// "#N" counts only when a name precedes it. The rest is joined with single spaces, so
			// names may contain spaces. "OK #2" finds the second active "OK"; N of 0 or less finds
			// nothing.
			if (args.Length > 1 && args[^1].StartsWith("#") && int.TryParse(args[^1].Substring(1), out int k)) { n = k; args = args[..^1]; }
			string name = string.Join(" ", args);
			// Both lookups see active objects only.
			if (n == 1) return GameObject.Find(name);
			return UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.name == name).Select(t => t.gameObject).ElementAtOrDefault(n - 1);
		}

		// Called before each frame with the run's unscaled time.
		public void Feed(float now)
		{
			// Copied first so the loop can remove from actions. Every action due by now fires in
			// this one call.
			foreach (Action a in actions.Where(a => a.time <= now).ToList())
			{
				actions.Remove(a);
				EngineLoop.Print("input: " + a.kind + " " + string.Join(" ", a.args));
				if (a.kind == "click")
				{
					GameObject target = Find(a.args);
					if (target == null) EngineLoop.Print("input: no active object named " + string.Join(" ", a.args));
					else EventSystem.Click(target);
				}
				else if (a.kind == "type")
				{
					// The first argument is the field name; the rest is the text, joined with
					// single spaces.
					var field = Find(a.args.Take(1).ToArray())?.GetComponent<UnityEngine.UI.InputField>();
					if (field == null) EngineLoop.Print("input: no active input field named " + a.args[0]);
					else field.text = string.Join(" ", a.args.Skip(1));
				}
				else if (a.kind == "key") Input.PressKey(Enum.Parse<KeyCode>(a.args[0]));
				else { pointer = a; pressed = false; }
			}
			if (pointer == null) { Input.SetPointer(Input.mousePosition, false); return; }
			// Zero duration jumps straight to the end point. A 2 s drag at 0.5 s in gives t =
			// 0.25.
			float t = pointer.duration <= 0 ? 1 : Mathf.Clamp01((now - pointer.time) / pointer.duration);
			Vector2 from = new Vector2(N(pointer.args[0]), N(pointer.args[1]));
			Vector2 to = pointer.kind == "drag" ? new Vector2(N(pointer.args[2]), N(pointer.args[3])) : from;
			// Release comes only after at least one pressed frame, so even a late action presses
			// once before it lets go.
			if (pressed && now >= pointer.time + pointer.duration) { Input.SetPointer(to, false); pointer = null; return; }
			pressed = true;
			Input.SetPointer(Vector2.Lerp(from, to, t), true);
		}
	}
}
