// Stand-in for the engine's player window: a console host. It runs frames in real time and, between
// frames, takes one command from standard input (a person at a terminal or a piped script) and
// answers it on standard output. Nothing is rendered: `screen` prints what the screen would show.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public static partial class Player
    {
        public const string Help =
            "commands: screen | click NAME | type NAME TEXT | press NAME | release NAME |\n" +
            "          touch X Y PHASE [X2 Y2 PHASE2] (PHASE: began moved stationary ended canceled) |\n" +
            "          key Escape|Menu | wait SECONDS | help | quit\n" +
            "NAME is an object's path as `screen` prints it, or any unique end of it (e.g. NewGame).";

        /// <summary>Runs the first scene and serves commands until quit or the end of input.</summary>
        public static void Run(string firstScene, TextReader input, TextWriter output)
        {
            Out = output;
            BlockingCollection<string> lines = new BlockingCollection<string>();
            Thread reader = new Thread(() =>
            {
                string line;
                while ((line = input.ReadLine()) != null)
                {
                    lines.Add(line);
                }
                lines.CompleteAdding();
            });
            reader.IsBackground = true;
            reader.Start();
            output.WriteLine(Help);
            Start(firstScene);
            int settleFrames = 3;
            while (!quitRequested)
            {
                Frame();
                Thread.Sleep(15);
                if (settleFrames > 0)
                {
                    settleFrames--;
                    continue;
                }
                if (lines.TryTake(out string command))
                {
                    if (command.Trim().Length > 0 && !command.TrimStart().StartsWith("#"))
                    {
                        output.WriteLine("> " + command.Trim());
                        output.WriteLine(Execute(command.Trim()));
                        output.Flush();
                    }
                    settleFrames = 2;
                }
                else if (lines.IsCompleted)
                {
                    break;
                }
            }
            output.Flush();
        }

        /// <summary>One command; the answer is what the console prints.</summary>
        public static string Execute(string command)
        {
            string[] words = command.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
            string verb = words[0].ToLowerInvariant();
            string rest = command.Substring(words[0].Length).Trim();
            try
            {
                switch (verb)
                {
                    case "screen":
                        return Describe();
                    case "click":
                        return Click(rest);
                    case "type":
                        return TypeInto(words.Length > 1 ? words[1] : string.Empty, words.Length > 2 ? words[2] : string.Empty);
                    case "press":
                    case "release":
                        return Pointer(rest, verb == "press" ? EventTriggerType.PointerDown : EventTriggerType.PointerUp);
                    case "touch":
                        return TouchAt(rest);
                    case "key":
                        Input.SetKeyUp(rest.Equals("menu", StringComparison.OrdinalIgnoreCase) ? KeyCode.Menu : KeyCode.Escape);
                        return "key " + rest;
                    case "wait":
                        Wait(float.Parse(rest, CultureInfo.InvariantCulture));
                        return "waited " + rest + " s";
                    case "quit":
                        quitRequested = true;
                        return "bye";
                    default:
                        return Help;
                }
            }
            catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException || e is ArgumentException)
            {
                return "error: " + e.Message + "\n" + Help;
            }
        }

        private static string Click(string name)
        {
            GameObject target = Resolve(name, go => go.GetComponent<Button>() != null || go.GetComponent<Toggle>() != null, out string error);
            if (target == null)
            {
                return error;
            }
            Toggle toggle = target.GetComponent<Toggle>();
            bool reached = toggle != null ? toggle.Click() : target.GetComponent<Button>().Click();
            if (!reached)
            {
                return "ignored: " + PathOf(target) + " cannot be clicked now";
            }
            return toggle != null ? "toggled " + PathOf(target) + " " + (toggle.isOn ? "on" : "off") : "clicked " + PathOf(target);
        }

        private static string TypeInto(string name, string text)
        {
            GameObject target = Resolve(name, go => go.GetComponent<InputField>() != null, out string error);
            if (target == null)
            {
                return error;
            }
            return target.GetComponent<InputField>().Type(text) ? "typed into " + PathOf(target) : "ignored: " + PathOf(target) + " cannot be edited now";
        }

        private static string Pointer(string name, EventTriggerType type)
        {
            GameObject target = Resolve(name, go => go.GetComponent<EventTrigger>() != null, out string error);
            if (target == null)
            {
                return error;
            }
            target.GetComponent<EventTrigger>().Fire(type);
            return (type == EventTriggerType.PointerDown ? "pressed " : "released ") + PathOf(target);
        }

        private static string TouchAt(string arguments)
        {
            string[] parts = arguments.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            List<Touch> touches = new List<Touch>();
            for (int i = 0; i + 2 < parts.Length; i += 3)
            {
                touches.Add(new Touch
                {
                    fingerId = touches.Count,
                    position = new Vector2(float.Parse(parts[i], CultureInfo.InvariantCulture), float.Parse(parts[i + 1], CultureInfo.InvariantCulture)),
                    phase = (TouchPhase)Enum.Parse(typeof(TouchPhase), parts[i + 2], true)
                });
            }
            if (touches.Count == 0)
            {
                throw new FormatException("touch needs X Y PHASE");
            }
            Input.SetTouches(touches.ToArray());
            return "touch " + string.Join(" ", touches.Select(t => t.position + " " + t.phase.ToString().ToLowerInvariant()));
        }

        /// <summary>The one active object whose path is NAME or ends with "/NAME".</summary>
        public static GameObject Resolve(string name, Func<GameObject, bool> accepts, out string error)
        {
            List<GameObject> matches = AllObjects().Where(go => go.activeInHierarchy && accepts(go))
                .Where(go => PathOf(go) == name || PathOf(go).EndsWith("/" + name)).ToList();
            error = matches.Count == 0 ? "no such control on screen: " + name
                : "ambiguous: " + string.Join(", ", matches.Select(PathOf));
            return matches.Count == 1 ? matches[0] : null;
        }

        /// <summary>Names from the root, with [i] where siblings share a name.</summary>
        public static string PathOf(GameObject go)
        {
            Transform parent = go.transform.parent;
            string segment = go.name;
            List<Transform> siblings = parent != null ? parent.children : null;
            if (siblings != null && siblings.Count(s => s.gameObject.name == go.name) > 1)
            {
                segment += "[" + siblings.Where(s => s.gameObject.name == go.name).ToList().IndexOf(go.transform) + "]";
            }
            return parent == null ? segment : PathOf(parent.gameObject) + "/" + segment;
        }

        private static string At(GameObject go)
        {
            RectTransform rect = (RectTransform)go.transform;
            Vector3 p = rect.position;
            Vector3 scale = rect.lossyScale;
            string text = string.Format(CultureInfo.InvariantCulture, " at ({0:0},{1:0})", p.x, p.y);
            if (rect.sizeDelta.x > 0)
            {
                text += string.Format(CultureInfo.InvariantCulture, " size {0:0}x{1:0}", rect.sizeDelta.x * scale.x, rect.sizeDelta.y * scale.y);
            }
            float angle = rect.rotation.zAngle;
            if (angle > 0.5f && angle < 359.5f)
            {
                text += string.Format(CultureInfo.InvariantCulture, " rotated {0:0}", angle);
            }
            return text;
        }

        private static string Label(GameObject go)
        {
            return string.Join(" ", go.GetComponentsInChildren<Text>().Select(t => t.text.Replace("\n", " ")).Where(t => t.Length > 0));
        }

        /// <summary>What a person would see: every active text, control, image, shape and line.</summary>
        public static string Describe()
        {
            StringBuilder screen = new StringBuilder("screen " + activeScene + "\n");
            HashSet<GameObject> labels = new HashSet<GameObject>();
            foreach (GameObject go in AllObjects().Where(g => g.activeInHierarchy))
            {
                string path = PathOf(go);
                Button button = go.GetComponent<Button>();
                Toggle toggle = go.GetComponent<Toggle>();
                InputField input = go.GetComponent<InputField>();
                string sprite = string.Empty;
                if (button != null || toggle != null || input != null)
                {
                    foreach (Graphic part in go.GetComponentsInChildren<Graphic>())
                    {
                        labels.Add(part.gameObject);
                        if (sprite.Length == 0 && part is Image partImage && partImage.sprite != null)
                        {
                            sprite = " " + partImage.sprite.name;
                        }
                    }
                }
                if (button != null && button.enabled)
                {
                    screen.Append("  button ").Append(path).Append(" \"").Append(Label(go)).Append('"')
                        .Append(sprite).Append(button.interactable ? string.Empty : " (disabled)").Append(At(go)).Append('\n');
                }
                else if (toggle != null)
                {
                    screen.Append("  toggle ").Append(path).Append(toggle.isOn ? " [x]" : " [ ]").Append(" \"").Append(Label(go)).Append('"')
                        .Append(sprite).Append(toggle.interactable && toggle.enabled ? string.Empty : " (disabled)").Append(At(go)).Append('\n');
                }
                else if (input != null)
                {
                    screen.Append("  input  ").Append(path).Append(" \"").Append(input.text).Append('"').Append(At(go)).Append('\n');
                }
                else if (go.GetComponent<EventTrigger>() != null)
                {
                    screen.Append("  hold   ").Append(path).Append(" \"").Append(Label(go)).Append("\" (press/release)").Append(At(go)).Append('\n');
                }
                Text text = go.GetComponent<Text>();
                if (text != null && text.enabled && !labels.Contains(go) && text.text.Length > 0)
                {
                    screen.Append("  text   ").Append(path).Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"').Append('\n');
                }
                Image image = go.GetComponent<Image>();
                if (go.GetComponent<Collider2D>() != null)
                {
                    screen.Append("  shape  ").Append(path).Append(image != null && image.sprite != null ? " " + image.sprite.name : string.Empty)
                        .Append(image != null ? " " + ColorName(image.color) : string.Empty).Append(At(go)).Append('\n');
                }
                else if (image != null && image.enabled && image.sprite != null && !labels.Contains(go))
                {
                    screen.Append("  image  ").Append(path).Append(' ').Append(image.sprite.name).Append(At(go)).Append('\n');
                }
                RawImage raw = go.GetComponent<RawImage>();
                if (raw != null && raw.texture != null)
                {
                    screen.Append("  image  ").Append(path).Append(" picture ").Append(raw.texture.width).Append('x').Append(raw.texture.height).Append('\n');
                }
                LineRenderer lineRenderer = go.GetComponent<LineRenderer>();
                if (lineRenderer != null && lineRenderer.Points.Count > 0)
                {
                    screen.Append("  line   ").Append(lineRenderer.Points.Count).Append(" points from ").Append(lineRenderer.Points[0])
                        .Append(" to ").Append(lineRenderer.Points[lineRenderer.Points.Count - 1]).Append('\n');
                }
            }
            foreach (Vectrosity.VectorLine line in Vectrosity.VectorLine.Lines.Where(l => l.active && l.points2.Count > 0))
            {
                screen.Append("  line   ").Append(line.points2.Count).Append(" points from ").Append(line.points2[0])
                    .Append(" to ").Append(line.points2[line.points2.Count - 1]).Append('\n');
            }
            return screen.ToString().TrimEnd('\n');
        }

        private static string ColorName(Color c)
        {
            if (c.a == 0)
            {
                return "clear";
            }
            return c.r + c.g + c.b > 1.5f ? "white" : "black";
        }
    }
}
