/*
 * Serializable difficulty settings; FieldGenerator reads rows, CPR and colors from it.
 */
using UnityEngine;

[System.Serializable]
public class Complexity {

    public int rows = 5;

    [Range(0, 12)]
    public int visibleRows = 5;
    public int speed = 10;
    public int CPR = 9;
    public int colors;
    public FieldGenerator.Config gConfig;

}
