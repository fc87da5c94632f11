// The start: the engine's part and no more. Builds the scene, runs frames, reads typed commands from
// standard input until its end or "quit", and prints the screen after each. Debug.Log goes to stderr.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using SocketIO;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		// The data folder defaults to ".card-merge-game" in the user's profile; a "--data
		// <folder>" pair on the command line replaces it.
		string data = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".card-merge-game");
		// The bound i + 1 < args.Length means a trailing "--data" with no value after it is
		// ignored. If the pair appears more than once, the last one wins.
		for (int i = 0; i + 1 < args.Length; i++)
			if (args[i] == "--data")
				data = args[i + 1];
		// The paths are set before Scene.Build. Anything the scene reads from them while it is
		// built or activated therefore already points at the chosen folder.
		Player.SetDataPath(data);
		var player = new Player(Scene.Build());
		// "wait 0" gives a frame count of 0, so the wait loop does no work. Only the single frame
		// after the switch in Run runs, and this prints the first screen.
		Console.WriteLine(player.Run("wait 0"));
		string line;
		// The quit request is checked before each read, so a script that asks to quit stops the
		// loop even if more input is waiting. End of input and a "quit" line also stop it.
		while (!Application.quitRequested && (line = Console.ReadLine()) != null && line.Trim() != "quit")
			if (line.Trim().Length > 0)
				Console.WriteLine("> " + line.Trim() + "\n" + player.Run(line));
	}
}

public class Player
{
	readonly GameObject root;

	public Player(GameObject root) { this.root = root; }

	public static void SetDataPath(string data)
	{
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		Application.streamingAssetsPath = Path.Combine(data, "StreamingAssets");
	}

	// Runs one command and returns the screen, or the error and the screen.
	public string Run(string line)
	{
		// Empty entries are removed here, so extra spaces do not shift the word positions used by
		// call, drop and wait.
		string[] words = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
		try
		{
			switch (words[0])
			{
				case "call": Call(words); break;
				// The line is split into at most five pieces, without removing empties, so the
				// fifth piece keeps the rest of the line, spaces included, as the value. For
				// example, "set Login/NameInput UIInput value a b" sets "a b". The first four
				// words must be separated by single spaces.
				case "set": Set(line.Trim().Split(' ', 5)); break;
				case "drop": Drop(Find(words[1]), Find(words[2])); break;
				// The event name is the second word, and everything after the second space is
				// passed on whole as the data. With fewer than three pieces, the index throws and
				// the error is shown with the screen.
				case "recv": root.GetComponentInChildren<SocketIOComponent>().Receive(words[1], line.Trim().Split(' ', 3)[2]); break;
				case "wait":
					// If seconds / Host.FrameTime rounds to 3, the loop runs for i = 3 and i = 2,
					// giving two frames; the frame at the end of Run makes three. Anything that
					// rounds to 1 or less gets just that one frame.
					for (int i = (int)Math.Round(float.Parse(words[1], CultureInfo.InvariantCulture) / Host.FrameTime); i > 1; i--)
						Host.RunFrame();
					break;
				// An unknown command returns at once: no frame runs and no screen is printed.
				default: return "unknown command: " + words[0] + " (call, set, drop, recv, wait, quit)";
			}
			// Each recognised command is followed by one frame, so its effects are visible in the
			// screen that is returned.
			Host.RunFrame();
			return Screen();
		}
		catch (Exception e)
		{
			// Exceptions thrown inside methods called by reflection arrive wrapped in a
			// TargetInvocationException. One level is unwrapped so the real message is shown.
			return "error: " + (e is TargetInvocationException ? e.InnerException : e).Message + "\n" + Screen();
		}
	}

	// What a button, drag-drop or native callback does: the public method on the scene's component of that type.
	void Call(string[] words)
	{
		// The match is on the short type name, with no namespace. If several components share that
		// name, the first one Host.FindAll yields is used.
		MonoBehaviour target = Host.FindAll<MonoBehaviour>().FirstOrDefault(b => b.GetType().Name == words[1])
			?? throw new ArgumentException("no component " + words[1]);
		// Word 0 is "call", word 1 the component type and word 2 the method name; words from 3 on
		// are the arguments.
		string[] args = words.Skip(3).ToArray();
		// A method is accepted when it has at least as many parameters as there are arguments and
		// no more required parameters than arguments. For example, M(int a, bool b = false)
		// matches one or two arguments. Among overloads, the first one returned by GetMethods
		// wins.
		MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
			.FirstOrDefault(m => m.Name == words[2] && m.GetParameters().Length >= args.Length && m.GetParameters().Count(p => !p.IsOptional) <= args.Length)
			?? throw new ArgumentException("no method " + words[1] + "." + words[2] + " taking " + args.Length + " arguments");
		ParameterInfo[] parameters = method.GetParameters();
		// Each argument is converted to its parameter's type. Trailing parameters that were not
		// given receive their declared default values.
		method.Invoke(target, parameters.Select((p, i) => i < args.Length ? Value(args[i], p.ParameterType) : p.DefaultValue).ToArray());
	}

	// The engine's part of a drag that ends over surface: the item's release message.
	static void Drop(GameObject item, GameObject surface)
	{
		// GetComponent also finds subclasses, so a RewardDragDropCard counts as a drag item.
		UIDragDropItem dragged = item.GetComponent<UIDragDropItem>() ?? throw new ArgumentException("nothing to drag on " + item.name);
		// The release method is not public, so it is reached through reflection. Invoking the
		// base-class MethodInfo still dispatches virtually, so an override such as
		// RewardDragDropCard's is the one that runs.
		typeof(UIDragDropItem).GetMethod("OnDragDropRelease", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(dragged, new object[] { surface });
	}

	// What typing into or tapping a widget does.
	void Set(string[] words)
	{
		// The words are: 1 the object, 2 the component's type name, 3 the field or property, and 4
		// the value.
		Component component = Host.ComponentsOf(Find(words[1])).FirstOrDefault(c => c.GetType().Name == words[2])
			?? throw new ArgumentException("no component " + words[2] + " on " + words[1]);
		Type type = component.GetType();
		// A missing value becomes the empty string, which lets an input be cleared.
		string value = words.Length > 4 ? words[4] : string.Empty;
		// Public fields are tried first; only if no field has that name is a property used.
		if (type.GetField(words[3]) is FieldInfo field)
			field.SetValue(component, Value(value, field.FieldType));
		else
			type.GetProperty(words[3]).SetValue(component, Value(value, type.GetProperty(words[3]).PropertyType));
	}

	/// <summary>
	/// A GameObject argument is resolved by Find. Enums are parsed by member name and are
	/// case-sensitive. Everything else goes through Convert.ChangeType with the invariant culture,
	/// so "1.5" always uses a dot and "true"/"false" become bools.
	/// </summary>
	object Value(string text, Type type)
	{
		if (type == typeof(GameObject))
			return Find(text);
		if (type.IsEnum)
			return Enum.Parse(type, text);
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	// A game object by "#id" or by its path from the root.
	public GameObject Find(string text)
	{
		GameObject found = null;
		// The "#id" form compares the text with "#" plus the instance ID of the root and every
		// descendant, including inactive ones, so hidden objects can be targeted as well.
		if (text.StartsWith("#"))
			found = All(root).FirstOrDefault(go => "#" + go.GetInstanceID() == text);
		else if (root.transform.Find(text.StartsWith(root.name + "/") ? text.Substring(root.name.Length + 1) : text) is Transform t)
			found = t.gameObject;
		return found ?? throw new ArgumentException("no object " + text);
	}

	/// <summary>
	/// The walk is depth-first, yielding each parent before its children.
	/// </summary>
	static IEnumerable<GameObject> All(GameObject go)
	{
		yield return go;
		for (int i = 0; i < go.transform.childCount; i++)
			foreach (GameObject child in All(go.transform.GetChild(i).gameObject))
				yield return child;
	}

	// Active objects under the root, each with #id, name and what it shows.
	public string Screen()
	{
		var sb = new StringBuilder();
		Print(root, 0, sb);
		return sb.ToString();
	}

	/// <summary>
	/// Children are printed into a separate builder first. Only after that is it known whether this
	/// object writes a line; the parent's line then goes before its children's text. The return
	/// value tells the caller whether anything was written.
	/// </summary>
	static bool Print(GameObject go, int depth, StringBuilder sb)
	{
		// An object that is inactive itself, or whose UIPanel has an alpha of 0 or less, hides its
		// whole subtree.
		if (!go.activeSelf || (go.GetComponent<UIPanel>() is UIPanel panel && panel.alpha <= 0f))
			return false;
		var inner = new StringBuilder();
		bool shown = false;
		for (int i = 0; i < go.transform.childCount; i++)
			shown |= Print(go.transform.GetChild(i).gameObject, depth + 1, inner);
		string shows = Shows(go);
		// An object that shows nothing and has no shown descendant is left out, so empty
		// containers do not appear.
		if (shows.Length == 0 && !shown)
			return false;
		// The indent is two spaces per level. A line looks like: #123 Title "Start".
		sb.Append(' ', depth * 2).Append('#').Append(go.GetInstanceID()).Append(' ').Append(go.name).Append(shows).Append('\n').Append(inner);
		return true;
	}

	static string Shows(GameObject go)
	{
		var sb = new StringBuilder();
		// A label appears only when its alpha is above 0 and its text is not empty.
		if (go.GetComponent<UILabel>() is UILabel label && label.alpha > 0f && label.text.Length > 0)
			sb.Append(" \"").Append(label.text).Append('"');
		if (go.GetComponent<UISprite>() is UISprite sprite && sprite.alpha > 0f && sprite.spriteName.Length > 0)
			sb.Append(" [").Append(sprite.spriteName).Append(']');
		// An input always appears, even when its value is empty.
		if (go.GetComponent<UIInput>() is UIInput input)
			sb.Append(" input \"").Append(input.value).Append('"');
		if (go.GetComponent<UISlider>() is UISlider slider)
			sb.Append(" slider ").Append(slider.value.ToString("0.00", CultureInfo.InvariantCulture));
		if (go.GetComponent<UIToggle>() is UIToggle toggle)
			sb.Append(" toggle ").Append(toggle.value ? "on" : "off");
		// Only disabled buttons are marked; enabled buttons add nothing.
		if (go.GetComponent<UIButton>() is UIButton button && !button.isEnabled)
			sb.Append(" disabled");
		// Only an enabled BoxCollider adds " collider".
		if (go.GetComponent<BoxCollider>() is BoxCollider collider && collider.enabled)
			sb.Append(" collider");
		return sb.ToString();
	}
}
