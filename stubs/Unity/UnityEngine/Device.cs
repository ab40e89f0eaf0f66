// Stand-in for the phone the game runs on: typed commands, one a line, are a player's taps, clicks
// and keys (DESIGN.md), and `tree` prints what the screen holds.
using System;
using System.Globalization;
using System.IO;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Device
    {
        /// <summary>
        /// Runs the first frame, then one command a line until `quit`, the game quits, or the input ends.
        /// </summary>
        public static void Run(TextReader input)
        {
            PlayerLoop.Step();
            string line;
            while (!PlayerLoop.quit && (line = input.ReadLine()) != null)
            {
                if (!Execute(line))
                {
                    break;
                }
            }
            if (!PlayerLoop.quit)
            {
                PlayerLoop.Quit();
            }
        }

        /// <summary>
        /// Carries out one command; false when it asks to stop.
        /// </summary>
        public static bool Execute(string line)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#"))
            {
                return true;
            }
            Console.WriteLine("> " + line);
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string arg = space < 0 ? "" : line.Substring(space + 1).Trim();
            switch (verb)
            {
                case "tap":
                    Tap(arg);
                    break;
                case "click":
                    Click(arg);
                    break;
                case "key":
                    Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
                    PlayerLoop.Step();
                    break;
                case "wait":
                    Wait(float.Parse(arg, CultureInfo.InvariantCulture));
                    break;
                case "tree":
                    Console.Write(Tree(arg));
                    break;
                case "quit":
                    return false;
                default:
                    Console.WriteLine("[device] unknown command " + verb);
                    break;
            }
            return true;
        }

        public static void Wait(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames && !PlayerLoop.quit; i++)
            {
                PlayerLoop.Step();
            }
        }

        static GameObject Find(string path)
        {
            GameObject go = PlayerLoop.FindPath(path);
            if (go == null || !go.activeInHierarchy)
            {
                Console.WriteLine("[device] nothing shown at " + path);
                return null;
            }
            return go;
        }

        // A finger down where the object is seen, and up on the next frame.
        static void Tap(string path)
        {
            GameObject go = Find(path);
            if (go == null || Camera.main == null)
            {
                return;
            }
            BoxCollider box = go.GetComponent<BoxCollider>();
            Vector3 world = box != null ? go.transform.TransformPoint(box.center) : go.transform.position;
            Input.Press(Camera.main.WorldToScreenPoint(world), false);
            PlayerLoop.Step();
            Input.Release();
            PlayerLoop.Step();
        }

        // A tap on a UI element: answered only while it is shown, enabled and interactable.
        static void Click(string path)
        {
            GameObject go = Find(path);
            if (go == null)
            {
                return;
            }
            Button button = go.GetComponent<Button>();
            Toggle toggle = go.GetComponent<Toggle>();
            Selectable target = button != null ? (Selectable)button : toggle;
            if (target == null || !target.enabled || !target.interactable)
            {
                Console.WriteLine("[device] " + path + " does not answer");
                PlayerLoop.Step();
                return;
            }
            Input.Press(Input.mousePosition, true);
            try
            {
                if (button != null)
                {
                    button.onClick.Invoke();
                }
                else
                {
                    toggle.isOn = !toggle.isOn;
                }
            }
            catch (Exception e)
            {
                PlayerLoop.Report(e);
            }
            PlayerLoop.Step();
            Input.Release();
            PlayerLoop.Step();
        }

        public static string Tree(string path)
        {
            StringBuilder sb = new StringBuilder();
            if (path.Length > 0)
            {
                GameObject go = Find(path);
                if (go != null)
                {
                    Print(sb, go, 0);
                }
            }
            else
            {
                foreach (GameObject root in PlayerLoop.Roots())
                {
                    if (!root.name.StartsWith("["))
                    {
                        Print(sb, root, 0);
                    }
                }
            }
            return sb.ToString();
        }

        static void Print(StringBuilder sb, GameObject go, int level)
        {
            if (!go.activeSelf)
            {
                return;
            }
            sb.Append(' ', level * 2).Append(go.name);
            if (!(go.transform is RectTransform) && go.GetComponent<Camera>() == null && go.transform.position != Vector3.zero)
            {
                sb.Append(" pos=").Append(go.transform.position);
            }
            foreach (Component c in go.m_components)
            {
                Describe(sb, c);
            }
            sb.Append('\n');
            foreach (Transform child in go.transform)
            {
                Print(sb, child.gameObject, level + 1);
            }
        }

        static void Describe(StringBuilder sb, Component c)
        {
            Text text = c as Text;
            Button button = c as Button;
            Toggle toggle = c as Toggle;
            Image image = c as Image;
            RawImage raw = c as RawImage;
            Animator anim = c as Animator;
            ParticleSystem particles = c as ParticleSystem;
            Renderer renderer = c as Renderer;
            AudioSource audio = c as AudioSource;
            Camera camera = c as Camera;
            if (text != null)
            {
                sb.Append(" \"").Append(text.text).Append('"');
            }
            else if (button != null)
            {
                sb.Append(" [button").Append(button.enabled && button.interactable ? "" : " off").Append(']');
            }
            else if (toggle != null)
            {
                sb.Append(" [toggle ").Append(toggle.isOn ? "on" : "off").Append(']');
            }
            else if (image != null && image.fillAmount < 1)
            {
                sb.Append(" [fill ").Append(image.fillAmount.ToString("0.00", CultureInfo.InvariantCulture)).Append(']');
            }
            else if (raw != null)
            {
                sb.Append(" [image ").Append(raw.texture == null ? "none" : raw.texture.name).Append(']');
            }
            else if (anim != null)
            {
                sb.Append(" [animator ").Append(anim.enabled ? "on" : "off").Append(anim.m_state == null ? "" : " " + anim.m_state).Append(']');
            }
            else if (particles != null && particles.isPlaying)
            {
                sb.Append(" [particles playing]");
            }
            else if (renderer != null && renderer.sharedMaterial.mainTexture != null)
            {
                sb.Append(" [texture ").Append(renderer.sharedMaterial.mainTexture.name).Append(']');
            }
            else if (audio != null && audio.isPlaying)
            {
                sb.Append(" [playing ").Append(audio.clip.name).Append(audio.loop ? " loop" : "").Append(audio.mute ? " muted" : "").Append(']');
            }
            else if (camera != null)
            {
                sb.Append(" [camera pos=").Append(camera.transform.position).Append(" rot=").Append(camera.transform.eulerAngles)
                    .Append(" fov=").Append(camera.fieldOfView.ToString("0.0", CultureInfo.InvariantCulture)).Append(']');
            }
        }
    }
}
