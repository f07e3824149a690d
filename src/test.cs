/*
 * Launches the body downward at 5 units per second, spinning at 20 degrees per second.
 */
using UnityEngine;

public class test : MonoBehaviour
{
    void Start()
    {
        GetComponent<Rigidbody2D>().velocity = new Vector2(0, -5);
        GetComponent<Rigidbody2D>().angularVelocity = 20;
    }

    void FixedUpdate()
    {
        
    }


}
