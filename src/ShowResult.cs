/*
 * Reveals the victory or defeat object when the matching handler runs; the passed data is ignored.
 */
using UnityEngine;

public class ShowResult : MonoBehaviour {
    [SerializeField]
    private GameObject _onVictory;
    [SerializeField]
    private GameObject _onDefeat;

    void OnVictory(object data)
    {
        _onVictory.SetActive(true);
    }

    void OnDefeat(object data)
    {
        _onDefeat.SetActive(true);
    }
}
