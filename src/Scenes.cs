/*
 * Static lookup from the Scene enum to a build index and a scene name, filled once by the static
 * constructor before first use; NONE has no entry, so looking it up throws KeyNotFoundException.
 */
using UnityEngine;
using System.Collections.Generic;

public class Scenes : MonoBehaviour {

    public enum Scene
    {
        MENU,
        NONE,
        GAME,
    }

    private static Dictionary<Scene, int> _scenes;
    public static Dictionary<Scene, int> scenes {
        get { return _scenes; }
    }

    private static Dictionary<Scene, string> _scenesNames;
    public static Dictionary<Scene, string> scenesNames
    {
        get { return _scenesNames; }
    }


    static Scenes()
    {
        _scenes = new Dictionary<Scene, int>();
        _scenes.Add(Scene.MENU, 1);
        _scenes.Add(Scene.GAME, 2);

        _scenesNames = new Dictionary<Scene, string>();
        _scenesNames.Add(Scene.MENU, "menu");
        _scenesNames.Add(Scene.GAME, "game");
    }
}
