/*
 * Initializes the Cannon with the Game's complexity on Start, then fires it at the
 * ManipulatorAdapter's current 2D position whenever OnPress runs; Shoot's false result is ignored.
 */
using UnityEngine;
using Gartera;
using Gartera.Algorithms;

[RequireComponent(typeof(ManipulatorAdapter))]
public class TestCannon : MonoBehaviour {
    [SerializeField] Cannon _cannon;
    [SerializeField] Game _game;

    private Manipulator _manipulator;

	// Use this for initialization
	void Start () {
        _Initialize();
	}

    private void _Initialize()
    {
        _cannon.Initialize(_game.complexity);
        _manipulator = GetComponent<ManipulatorAdapter>().manipulator;
    }

    private void OnPress()
    {
        _cannon.Shoot(_manipulator.curPosition2);
    }
}
