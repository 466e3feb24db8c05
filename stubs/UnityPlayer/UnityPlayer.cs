// Stand-in for the Unity player, the host program, written for this project: no registry serves
// Unity. It starts GameManager as the first scene would, runs frames, prints the UI as text and takes
// typed clicks; it does the host's part and no more.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public static class UnityPlayer
{
    public const float FrameTime = 1f / 60;

    public static void Main()
    {
        Start();
        Console.WriteLine(Screen());
        Run(1.5f);
        Console.WriteLine(Screen());
        string line;
        while ((line = Console.ReadLine()) != null)
        {
            string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (words.Length == 0)
            {
                continue;
            }
            if (words[0] == "quit")
            {
                return;
            }
            string problem = Execute(words);
            if (problem != null)
            {
                Console.WriteLine(problem);
                continue;
            }
            Run(1.5f);
            Console.WriteLine(Screen());
        }
    }

    /// <summary>
    /// Loads the first scene: a GameObject carrying GameManager.
    /// </summary>
    public static void Start()
    {
        new GameObject("GameManager").AddComponent<GameManager>();
    }

    public static void Run(float seconds)
    {
        for (int i = 0; i < Mathf.CeilToInt(seconds / FrameTime - 0.001f); i++)
        {
            EngineLoop.Step(FrameTime);
        }
    }

    /// <summary>
    /// Runs one command; returns what was wrong with it, or null.
    /// </summary>
    public static string Execute(string[] words)
    {
        if (words[0] == "wait" && words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            Run(seconds);
            return null;
        }
        if ((words[0] == "click" && words.Length == 2) || (words[0] == "drag" && words.Length == 3))
        {
            GameObject target = Find(words[1]);
            if (target == null)
            {
                return "no active object at " + words[1];
            }
            if (words[0] == "click")
            {
                Click(target);
                return null;
            }
            if (float.TryParse(words[2], NumberStyles.Float, CultureInfo.InvariantCulture, out float dx))
            {
                Drag(target, dx);
                return null;
            }
        }
        return "unknown command: " + string.Join(" ", words) + " (click <path>, drag <path> <dx>, wait <seconds>, quit)";
    }

    public static void Click(GameObject target)
    {
        var data = new PointerEventData();
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
    }

    public static void Drag(GameObject target, float dx)
    {
        var data = new PointerEventData { delta = new Vector2(dx, 0) };
        ExecuteEvents.Execute(target, data, ExecuteEvents.beginDragHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.dragHandler);
        ExecuteEvents.Execute(target, data, ExecuteEvents.endDragHandler);
    }

    /// <summary>
    /// Names joined by '/': the first names an active object anywhere (the last drawn wins), each
    /// next a child by name or index.
    /// </summary>
    public static GameObject Find(string path)
    {
        string[] names = path.Split('/');
        var drawn = new List<Transform>();
        foreach (var root in UnityEngine.Object.FindObjectsOfType<Transform>().Where(t => t.parent == null))
        {
            Walk(root, 0, (node, depth) => drawn.Add(node));
        }
        Transform found = drawn.LastOrDefault(t => t.name == names[0]);
        foreach (string name in names.Skip(1))
        {
            var children = found == null ? new List<Transform>() : found.Cast<Transform>().ToList();
            found = int.TryParse(name, out int index) ? children.ElementAtOrDefault(index)
                : children.OrderBy(child => !child.gameObject.activeSelf).FirstOrDefault(child => child.name == name);
        }
        return found != null && found.gameObject.activeInHierarchy ? found.gameObject : null;
    }

    /// <summary>
    /// Every active object under the UIRoot, indented by depth, with its Text's text, its Image's
    /// sprite name (and fill when not full) and "Button" where it has one.
    /// </summary>
    public static string Screen()
    {
        var screen = new StringBuilder();
        foreach (var root in UnityEngine.Object.FindObjectsOfType<UIRoot>())
        {
            Walk(root.transform, 0, (node, depth) =>
            {
                screen.Append(new string(' ', depth * 2)).Append(node.name);
                var text = node.GetComponent<Text>();
                if (text != null && text.enabled)
                {
                    screen.Append(" \"").Append(text.text).Append('"');
                }
                var image = node.GetComponent<Image>();
                if (image != null && image.enabled && image.sprite != null)
                {
                    screen.Append(" [").Append(image.sprite.name).Append(']');
                }
                if (image != null && image.fillAmount < 1)
                {
                    screen.Append(" fill ").Append(image.fillAmount.ToString("0.##", CultureInfo.InvariantCulture));
                }
                if (node.GetComponent<Button>() != null)
                {
                    screen.Append(" Button");
                }
                screen.AppendLine();
            });
        }
        return screen.ToString();
    }

    private static void Walk(Transform node, int depth, Action<Transform, int> visit)
    {
        if (!node.gameObject.activeSelf)
        {
            return;
        }
        visit(node, depth);
        foreach (Transform child in node)
        {
            Walk(child, depth + 1, visit);
        }
    }
}
