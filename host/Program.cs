// The player program: builds the boot scene, registers scenes and prefabs, then runs frames and
// takes commands (see README: frames, seconds, click, toggle, swipe, tap, key, show, quit).
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class HostProgram
    {
        static TextWriter s_out;
        static View[] s_views;

        public static int Main(string[] args) { return Run(args, Console.In, Console.Out); }

        public static int Run(string[] args, TextReader input, TextWriter output)
        {
            string l_script = null, l_streaming = null;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--streaming-assets") l_streaming = args[++i];
                else l_script = args[i];
            }
            s_out = output;
            Engine.Reset();
            Engine.Output = output.WriteLine;
            Prefabs.Register();
            Scenes.Register();
            Boot.Build(l_streaming);
            s_views = new View[0];
            watchViews();

            TextReader l_reader = l_script != null ? File.OpenText(l_script) : input;
            string l_line;
            while (!Application.QuitRequested && (l_line = l_reader.ReadLine()) != null)
            {
                string[] w = l_line.Split('#')[0].Split(' ', StringSplitOptions.RemoveEmptyEntries);
                if (w.Length == 0) continue;
                output.WriteLine("> " + string.Join(" ", w));
                switch (w[0])
                {
                    case "frames": frames(int.Parse(w[1])); break;
                    case "seconds": frames(Mathf.CeilToInt(float.Parse(w[1], System.Globalization.CultureInfo.InvariantCulture) * Application.targetFrameRate)); break;
                    case "click": click(w[1]); break;
                    case "toggle": toggle(w[1]); break;
                    case "swipe": swipe(w[1]); break;
                    case "tap": drag(Vector2.zero); break;
                    case "key":
                        KeyCode l_key = (KeyCode)Enum.Parse(typeof(KeyCode), w[1], true);
                        Input.SetKey(l_key, true); frames(2); // two frames: at least one game logic step sees it
                        Input.SetKey(l_key, false); frames(2);
                        break;
                    case "show": show(); break;
                    case "quit": return 0;
                    default: output.WriteLine("unknown command " + w[0]); break;
                }
            }
            return 0;
        }

        static void frames(int p_count)
        {
            for (int i = 0; i < p_count && !Application.QuitRequested; i++)
            {
                Engine.Frame();
                watchViews();
            }
        }

        // Prints the views that opened or closed since the last look.
        static void watchViews()
        {
            View[] l_now = openViews();
            foreach (View l_view in l_now.Where(v => !s_views.Contains(v)).Reverse()) s_out.WriteLine("view opened: " + viewName(l_view));
            foreach (View l_view in s_views.Where(v => !l_now.Contains(v))) s_out.WriteLine("view closed: " + viewName(l_view));
            s_views = l_now;
        }

        static string viewName(View p_view) { return p_view.gameObject.name.Replace("(Clone)", ""); }

        static void swipe(string p_direction)
        {
            drag(p_direction == "left" ? Vector2.left : p_direction == "right" ? Vector2.right : p_direction == "up" ? Vector2.up : Vector2.down);
        }

        // Press, move 100 px along p_direction over three frames (none for a tap), release.
        static void drag(Vector2 p_direction)
        {
            Vector2 l_start = new Vector2(480, 270);
            Input.SetMousePosition(l_start);
            Input.SetMouseButton(0, true);
            frames(1);
            for (int i = 1; i <= 3 && p_direction != Vector2.zero; i++)
            {
                Input.SetMousePosition(l_start + p_direction * (100f * i / 3));
                frames(1);
            }
            Input.SetMouseButton(0, false);
            frames(3);
        }

        // The open (not closing) views under the view canvas, topmost (last) first.
        static View[] openViews()
        {
            return Boot.viewCanvas.GetComponentsInChildren<View>().Where(v => v.transform.parent == Boot.viewCanvas && v.GetComponent<CanvasGroup>().interactable).Reverse().ToArray();
        }

        static T find<T>(string p_name, Func<T, bool> p_usable) where T : Component
        {
            // A shown cross-promotion (its canvas group takes input) covers the views.
            foreach (Component l_view in Boot.promoPopup.blocksRaycasts ? new Component[] { Boot.promoPopup } : openViews())
            {
                T l_found = l_view.GetComponentsInChildren<T>().Reverse().FirstOrDefault(c => c.name == p_name && c.gameObject.activeInHierarchy && p_usable(c));
                if (l_found != null) return l_found;
            }
            s_out.WriteLine("not found: " + p_name);
            return null;
        }

        static void click(string p_name)
        {
            Button l_button = find<Button>(p_name, b => b.interactable);
            if (l_button != null) l_button.onClick.Invoke();
            frames(3);
        }

        static void toggle(string p_name)
        {
            Component l_toggle = find<Component>(p_name, c => c is DownPressToggle);
            if (l_toggle != null) l_toggle.GetComponent<Button>().onClick.Invoke();
            frames(3);
        }

        static void show()
        {
            foreach (string l_scene in Engine.LoadedScenes) s_out.WriteLine("scene: " + l_scene);
            foreach (View l_view in openViews().Reverse())
            {
                s_out.WriteLine("view: " + viewName(l_view));
                foreach (Text l_text in l_view.GetComponentsInChildren<Text>())
                    if (l_text.gameObject.activeInHierarchy && !string.IsNullOrEmpty(l_text.text)) s_out.WriteLine("  " + l_text.name + ": " + l_text.text.Replace("\n", " "));
                foreach (Transform l_part in l_view.transform)
                    if (l_part.gameObject.activeSelf && l_part.GetComponents<Component>().Length == 1) s_out.WriteLine("  " + l_part.name + ": shown");
            }
            GameController l_game = UnityEngine.Object.FindObjectOfType<GameController>();
            if (l_game != null && l_game.player != null)
            {
                LevelData l_levels = l_game.appController.levelData;
                s_out.WriteLine("state: " + l_game.stateController.current);
                s_out.WriteLine("level: " + l_levels.getCurrentIndex() + " " + l_game.map.level.name);
                s_out.WriteLine("player: " + cell(l_game.player) + (l_game.player.active ? " alive" : " dead"));
                var l_entities = (System.Collections.Generic.List<Entity>)typeof(MapController).GetField("m_entities", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(l_game.map);
                foreach (Entity l_entity in l_entities)
                    if (l_entity != null && l_entity.active && !(l_entity is Player)) s_out.WriteLine("entity: " + l_entity.name.Split('[')[0] + " " + cell(l_entity));
                s_out.WriteLine("undo: " + l_game.map.getUndoCount());
            }
            s_out.WriteLine("save: " + PlayerPrefs.FilePath);
        }

        static string cell(Entity p_entity)
        {
            return string.Format("({0},{1})", p_entity.position.x, p_entity.position.y);
        }
    }
}
