/*
 * Reports whether any resting candy overlaps this trigger during the latest physics step; shots
 * still carrying ActiveCandy are ignored.
 */
using UnityEngine;

public class DeadLine : MonoBehaviour {

    private bool _isCollision = false;

    public Game game {
        get
        {
            return transform.parent.GetComponent<Game>();
        }
    }

    public bool isCollision { 
        get
        {
            return _isCollision;
        }
    }

    private void OnTriggerEnter2D(Collider2D other)
    {
    }

    /// <summary>
    /// Unity runs FixedUpdate before that step's trigger callbacks, so clearing here and setting in
    /// OnTriggerStay2D leaves the flag true only while an overlap lasts.
    /// </summary>
    private void FixedUpdate()
    {
        _isCollision = false;
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        if (_IsCandy(other))
            _isCollision = true;
    }

    private bool _IsCandy(Collider2D other)
    {
        Candy candy = other.gameObject.GetComponent<Candy>();
        ActiveCandy activeCandy = other.gameObject.GetComponent<ActiveCandy>();
        return candy != null && activeCandy == null;
    }
}
