// The player: starts the boot scene and plays the engine's part for commands read one a line:
// tap X Y, wait S, send OBJECT METHOD [ARG], set OBJECT FIELD VALUE, load SCENE, show, quit.
using System;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;

namespace CandyPlayer
{
    public static class Shell
    {
        public static int Main(string[] args)
        {
            string saves = args.Length > 0 ? args[0] : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "candy-shooter");
            World.Start(FindAssets(), saves);
            string line;
            while (!EngineHost.quit && (line = Console.ReadLine()) != null && line.Trim() != "quit")
                Console.Write(Execute(line));
            return 0;
        }

        public static string FindAssets() { return FindAssetsFrom(Directory.GetCurrentDirectory()); }

        public static string FindAssetsFrom(string start)
        {
            for (var dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
                if (Directory.Exists(Path.Combine(dir.FullName, "Assets"))) return Path.Combine(dir.FullName, "Assets");
            throw new DirectoryNotFoundException("Assets");
        }

        public static string Execute(string line)
        {
            var w = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            if (w.Length == 0) return "";
            if ((w[0] == "send" || w[0] == "set") && (w.Length < 3 || EngineHost.Find(w[1]) == null)) return "no object " + string.Join(" ", w.Skip(1)) + "\n";
            switch (w[0])
            {
                case "tap":
                    EngineHost.Press(float.Parse(w[1]), float.Parse(w[2]));
                    break;
                case "wait":
                    EngineHost.Run(float.Parse(w[1]));
                    return "";
                case "send":
                    EngineHost.Find(w[1]).SendMessage(w[2], w.Length > 3 ? string.Join(" ", w.Skip(3)) : null);
                    break;
                case "set":
                    var target = EngineHost.Find(w[1]).GetComponents<Component>().First(c => World.Field(c.GetType(), w[2]) != null);
                    var field = World.Field(target.GetType(), w[2]);
                    string value = w.Length > 3 ? string.Join(" ", w.Skip(3)) : "";
                    field.SetValue(target, field.FieldType.IsEnum ? Enum.Parse(field.FieldType, value) : Convert.ChangeType(value, field.FieldType));
                    break;
                case "load":
                    EngineHost.LoadScene(w[1]);
                    break;
                case "show":
                    return Show();
                default:
                    return "unknown command: " + w[0] + "\n";
            }
            EngineHost.Run(1 / 60f);
            return "";
        }

        // The screen as text: scene, labels, panels that are on, the candy grid, the cannon.
        public static string Show()
        {
            var s = new StringBuilder("scene " + EngineHost.scene + "\n");
            foreach (var label in EngineHost.All<UILabel>().Where(l => l.gameObject.activeInHierarchy))
                s.Append("label " + label.transform.parent.name + "/" + label.name + " " + label.text + "\n");
            var panels = EngineHost.All<GameUI>().Concat<Component>(EngineHost.All<PanelSwitcher>()).Concat(EngineHost.All<ShowResult>())
                .SelectMany(p => Enumerable.Range(0, p.transform.childCount).Select(i => p.transform.GetChild(i).gameObject));
            s.Append("on " + string.Join(" ", panels.Where(p => p.activeInHierarchy).Select(p => p.name)) + "\n");
            foreach (var field in EngineHost.All<CandyField>())
            {
                s.Append("field y " + field.transform.parent.localPosition.y.ToString("0.00") + "\n");
                for (int r = 0; r < field.transform.childCount; r++)
                {
                    var row = field.transform.GetChild(r);
                    s.Append(r % 2 == 1 ? " " : "");
                    for (int c = 0; c < row.childCount; c++)
                    {
                        int color = row.GetChild(c).GetComponent<Candy>().color;
                        s.Append(color == 0 ? ". " : color + " ");
                    }
                    s.Append("\n");
                }
            }
            foreach (var cannon in EngineHost.All<Cannon>())
                s.Append("cannon " + ((Candy)World.Get(cannon, "_currentCandy")).color + " next " + ((Candy)World.Get(cannon, "_nextCandy")).color + "\n");
            return s.ToString();
        }
    }
}
