// The start: plays the Unity player's part for the app, headless, driven by commands on standard input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityHost;
using Object = UnityEngine.Object;

public static class Program
{
    /// <summary>The API's host name, as LocalPathUtils names it.</summary>
    public const string ApiHost = "api.lessons-app.example";

    public static int Main(string[] args)
    {
        using var server = StartBackend();
        SceneTable.Register();
        SceneManager.LoadScene(args.Length > 0 ? args[0] : Define.SCENE_FIRST_SCENE);
        Player.Run(1f);
        string line;
        while (!Player.QuitRequested && (line = Console.ReadLine()) != null)
        {
            line = line.Trim();
            if (line == "" || line.StartsWith("#")) continue;
            try { if (!Command(line)) break; }
            catch (Exception e) { Console.WriteLine("? " + (e is TargetInvocationException t ? t.InnerException : e).Message); }
        }
        Player.Broadcast("OnApplicationQuit");
        return 0;
    }

    /// <summary>Starts the backend stand-in on a free loopback port and points the API host at it, unless UNITY_HOSTS is set.</summary>
    public static Server.BackendServer StartBackend()
    {
        if (Player.Hosts != "") return null;
        var server = new Server.BackendServer(Server.BackendServer.DefaultDataFolder);
        server.Start();
        Player.Hosts = $"{ApiHost}=127.0.0.1:{server.Port}";
        return server;
    }

    /// <summary>Runs one command line; false ends the program.</summary>
    public static bool Command(string line)
    {
        var parts = line.Split(' ', 2);
        string verb = parts[0], rest = parts.Length > 1 ? parts[1].Trim() : "";
        switch (verb)
        {
            case "quit": return false;
            case "wait": Player.Run(float.Parse(rest, System.Globalization.CultureInfo.InvariantCulture)); return true;
            case "key": Player.PressKey(Enum.Parse<KeyCode>(rest, true)); Player.Step(); return true;
            case "scene": SceneManager.LoadScene(rest); Player.Step(); return true;
            case "show": Show(rest); return true;
            case "call": Call(rest); break;
            case "click": Click(rest); break;
            case "drag": Drag(rest); break;
            case "set": Set(rest); break;
            case "post": Post(rest); break;
            default: Console.WriteLine("? commands: call, click, drag, set, post, wait, key, show, scene, quit"); return true;
        }
        Player.Step();
        return true;
    }

    static Type FindType(string name) =>
        AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name is "Assembly-CSharp" or "UnityEngine")
            .SelectMany(a => a.GetTypes()).FirstOrDefault(t => t.FullName == name || t.Name == name)
        ?? throw new ArgumentException("no type " + name);

    /// <summary>The active objects in `show` order: each root object, then its children depth first.</summary>
    static IEnumerable<Transform> Shown(Transform t) => t.gameObject.activeSelf ? t.Cast<Transform>().SelectMany(Shown).Prepend(t) : Enumerable.Empty<Transform>();
    static IEnumerable<Transform> Shown() => Object.FindObjectsOfType<Transform>().Where(t => t.parent == null).SelectMany(Shown);

    /// <summary>The n-th (from 1, in `show` order) of what "word#n" names; "word" is the first.</summary>
    static T Nth<T>(string wordAndIndex, Func<string, IEnumerable<T>> find)
    {
        var parts = wordAndIndex.Split('#');
        int n = parts.Length > 1 ? int.Parse(parts[1]) : 1;
        return find(parts[0]).Skip(n - 1).FirstOrDefault() ?? throw new ArgumentException("no active " + wordAndIndex);
    }

    /// <summary>The active component named "Type" or "Type#n".</summary>
    static Component Active(string typeAndIndex) =>
        Nth(typeAndIndex, name => Shown().SelectMany(t => t.gameObject.GetComponents<Component>()).Where(FindType(name).IsInstanceOfType));

    /// <summary>The active object named "NAME" or "NAME#n".</summary>
    static GameObject Named(string nameAndIndex) => Nth(nameAndIndex, name => Shown().Where(t => t.name == name).Select(t => t.gameObject));

    static (Component target, string member) Target(string typeDotMember)
    {
        int dot = typeDotMember.LastIndexOf('.');
        return (Active(typeDotMember.Substring(0, dot)), typeDotMember.Substring(dot + 1));
    }

    static object Convert(string text, Type type) =>
        type == typeof(string) ? text : type.IsEnum ? Enum.Parse(type, text, true) : System.Convert.ChangeType(text, type, System.Globalization.CultureInfo.InvariantCulture);

    static void Call(string rest)
    {
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        var (target, name) = Target(words[0]);
        var method = target.GetType().GetMethods().First(m => m.Name == name && m.GetParameters().Length == words.Length - 1);
        var args = method.GetParameters().Select((p, i) => Convert(words[i + 1], p.ParameterType)).ToArray();
        var result = method.Invoke(target, args);
        if (result is IEnumerator routine && target is MonoBehaviour mb) mb.StartCoroutine(routine);
        else if (method.ReturnType != typeof(void)) Console.WriteLine(result);
    }

    /// <summary>A tap on the named object's Button: its onClick, when the button is enabled and interactable, as Unity's Button does.</summary>
    static void Click(string name)
    {
        var button = Named(name).GetComponent<Button>() ?? throw new ArgumentException(name + " holds no Button");
        if (!button.isActiveAndEnabled || !button.interactable) throw new ArgumentException(name + " does not take taps now");
        button.onClick.Invoke();
    }

    /// <summary>
    /// A finger on NAME moved over TARGET and lifted there: down, drag (by the distance between them) and end drag on NAME,
    /// with the drop on TARGET between them, and up; each goes to the first object up the hierarchy that handles it.
    /// </summary>
    static void Drag(string rest)
    {
        var words = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        GameObject item = Named(words[0]), target = Named(words[1]);
        var data = new PointerEventData { pointerDrag = item, delta = target.transform.position - item.transform.position };
        Send<IPointerDownHandler>(item, h => h.OnPointerDown(data));
        Send<IDragHandler>(item, h => h.OnDrag(data));
        Send<IDropHandler>(target, h => h.OnDrop(data));
        Send<IEndDragHandler>(item, h => h.OnEndDrag(data));
        Send<IPointerUpHandler>(item, h => h.OnPointerUp(data));
    }

    static void Send<T>(GameObject g, Action<T> handle)
    {
        for (var t = g.transform; t != null; t = t.parent)
        {
            var handlers = t.GetComponents<Component>().OfType<T>().ToList();
            handlers.ForEach(handle);
            if (handlers.Count > 0) return;
        }
    }

    /// <summary>Types into the input field held in that field: its text setter raises the change events.</summary>
    static void Set(string rest)
    {
        var parts = rest.Split(' ', 2);
        var (target, name) = Target(parts[0]);
        var field = target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
        var input = field.GetValue(target);
        input.GetType().GetProperty("text").SetValue(input, parts.Length > 1 ? parts[1] : "");
    }

    /// <summary>Posts on every namespace's dispatcher present; only that namespace's listeners hear it.</summary>
    static void Post(string rest)
    {
        var parts = rest.Split(' ', 2);
        var id = Enum.Parse<EventID>(parts[0]);
        object value = parts.Length < 2 ? null : bool.TryParse(parts[1], out var b) ? b : int.TryParse(parts[1], out var i) ? i : parts[1];
        foreach (var type in new[] { typeof(QuanoLio.EventDispatcher), typeof(IxtaNix.EventDispatcher), typeof(MATH_JALNENIX.EventDispatcher) })
        {
            var dispatcher = type.GetField("Instance").GetValue(null);
            if (dispatcher != null) type.GetMethod("PostEvent").Invoke(dispatcher, new[] { id, value });
        }
    }

    static void Show(string typeName)
    {
        if (typeName != "")
        {
            var target = Active(typeName);
            for (var t = target.GetType(); t != typeof(MonoBehaviour) && t != null; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    Console.WriteLine($"{f.Name} = {Describe(f.GetValue(target))}");
            return;
        }
        Console.WriteLine($"scene {SceneManager.GetActiveScene().name}");
        foreach (var root in Object.FindObjectsOfType<Transform>().Where(t => t.parent == null)) Print(root, 1);
    }

    static void Print(Transform t, int depth)
    {
        if (!t.gameObject.activeSelf) return;
        var texts = t.gameObject.GetComponents<Component>().Where(c => !(c is Transform)).Select(c =>
            c.GetType().GetProperty("text")?.GetValue(c) is string s ? $"{c.GetType().Name} \"{s}\"" : c.GetType().Name);
        Console.WriteLine($"{new string(' ', depth * 2)}{t.name} [{string.Join(", ", texts)}]");
        foreach (Transform child in t) Print(child, depth + 1);
    }

    static string Describe(object v) => v switch
    {
        null => "null",
        Object o => o ? o.name : "null",
        string s => "\"" + s + "\"",
        ICollection c => $"{v.GetType().Name} ({c.Count})",
        _ => v.ToString(),
    };
}
