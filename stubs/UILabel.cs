// Stand-in for the UI kit's text label (NGUI's UILabel): it holds its text; nothing is drawn.
using UnityEngine;

public class UILabel : MonoBehaviour
{
    public string text { get; set; } = "";
}
