/*
 * Writes the level and score into the top bar's labels. Each setter does nothing when its label is
 * not assigned, so a bar may omit either label.
 */
using UnityEngine;

public class TopMenuUI : MonoBehaviour
{
    [SerializeField]
    private UILabel _level;
    [SerializeField]
    private UILabel _score;

    public void SetLevel(int level)
    {
        if (_level == null)
        {
            return;
        }
        _level.text = level.ToString();
    }

    public void SetScore(int score)
    {
        if (_score == null)
        {
            return;
        }
        _score.text = score.ToString();
    }
}
