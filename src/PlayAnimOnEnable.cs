/*
 * Plays the Animator state named stateName every time the object becomes enabled.
 */
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class PlayAnimOnEnable : MonoBehaviour
{
    public string stateName;

    void OnEnable()
    {
        Debug.Log("OnEnable");
        GetComponent<Animator>().Play(stateName);
    }
}
