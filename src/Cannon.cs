/*
 * Fires candies toward a screen point and keeps a current and a next candy ready. Initialize must
 * run first, since Shoot refuses until a current candy is set; each Shoot then clears the ready
 * flag until _Reload, called at once or after a coroutine delay, spawns a new active candy, moves
 * the next color into it and draws a fresh next color. Colors are drawn only from those still
 * counted on the game's field.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Gartera;

public class Cannon : MonoBehaviour {
    [SerializeField] float _angularVelocity = -20f;
    [SerializeField] float _speed = 1;
    [SerializeField] float _minShootHeight = 100f;

    [SerializeField] Candy _nextCandy;
    [SerializeField] Candy _currentCandy;
    [SerializeField] GameObject _current;
    [SerializeField] ObjectEvent _onReload;

    private Complexity _complexity;
    private bool _isReady = false;
    private bool _isReloading = false;
    private ActiveCandy _activeCandy;

    public Game game
    {
        get
        {
            return transform.parent.GetComponent<Game>();
        }
    }

    public void Initialize(Complexity complexity)
    {
        _complexity = complexity; 

        _InitCurrent();
        _InitNext();
    }

    private void _InitCurrent()
    {
        _currentCandy.color = _GenerateColor();
        _isReady = true;
    }

    private void _InitNext()
    {
        _nextCandy.color = _GenerateColor();
    }

    public void ReloadNow()
    {
        _Reload();
    }

    public void Reload(float time)
    {
        StartCoroutine(_Reloading(time));
    }

    private IEnumerator _Reloading(float time)
    {
        yield return new WaitForSeconds(time);
        _Reload();
    }

    private void _Reload()
    {
        // The new candy sits under the child named Candy, slightly in front at z -0.1; it copies
        // _nextCandy's applied color before that color is replaced.
        GameObject obj = Instantiate(Resources.Load("Game/ActiveCandy") as GameObject);
        obj.transform.parent = _current.transform.FindChild("Candy");
        obj.transform.localPosition = new Vector3(0, 0, -0.1f);
        _currentCandy = obj.GetComponent<Candy>();
        _currentCandy.color = _nextCandy.color;
        _nextCandy.color = _GenerateColor();

        _isReady = true;
        _onReload.Call(null);
        Debug.Log("Reloaded");
    }

    public bool Shoot(Vector2 point, float speed = 0)
    {
        // Returns false while a shot is out and no reload has happened; a speed of 0 means the
        // inspector _speed is used.
        if (!_isReady)
        {
            return false;
        }

        _isReady = false;

        if (speed == 0)
        {
            speed = _speed;
        }

        // Detaching lets the candy move in world space; the velocity is first a unit direction so
        // the arrow rotation sees it unscaled, and only then is it multiplied by speed.
        _currentCandy.gameObject.transform.parent = null;
        var rigidBody = _currentCandy.gameObject.GetComponent<Rigidbody2D>();
        rigidBody.velocity = _GetVelocity(point);
        _RotateArrow(rigidBody.velocity);
        rigidBody.velocity = new Vector2(rigidBody.velocity.x * speed, rigidBody.velocity.y * speed);
        rigidBody.angularVelocity = _GetAngularVelocity();
        rigidBody.angularVelocity *= speed;
        // Only the latest shot keeps its object: the previous ActiveCandy is destroyed when the
        // next one is fired.
        if (_activeCandy != null && _activeCandy.gameObject != null)
        {
            Destroy(_activeCandy.gameObject);
        }
        _activeCandy = _currentCandy.gameObject.GetComponent<ActiveCandy>();
        _activeCandy.cannon = this;

        return true;
    }

    private Vector2 _GetVelocity(Vector2 point)
    {
        // Works in screen pixels: a target less than _minShootHeight above the cannon is lifted to
        // that height. With the cannon at (400,100), a height of 100 and a tap at (600,150), the
        // target becomes (600,200), giving (200,100)/223.6, about (0.894,0.447).
        Vector2 cannonPoint = Camera.main.WorldToScreenPoint(_current.transform.position);
        if (point.y - _minShootHeight < cannonPoint.y)
        {
            point.y = cannonPoint.y + _minShootHeight;
        }
        Vector2 ort = new Vector2
            (point.x - cannonPoint.x, point.y - cannonPoint.y);
        float length = Mathf.Sqrt(ort.x * ort.x + ort.y * ort.y);
        ort = new Vector2(ort.x / length, ort.y / length);

        return ort;
    }

    private float _GetAngularVelocity()
    {
        return _angularVelocity;
    }

    private void _RotateArrow(Vector2 ort)
    {
        Quaternion qTemp = _current.transform.rotation;
        Vector3 euler = qTemp.eulerAngles;
        // Subtracting 90 makes straight up, (0,1), a zero rotation; the direction (0.894,0.447)
        // gives about 26.6 - 90 = -63.4 degrees.
        euler.z = Mathf.Atan2(ort.y, ort.x) * 180 / Mathf.PI - 90;
        qTemp.eulerAngles = euler;
        _current.transform.rotation = qTemp;
    }

    private int _GenerateColor()
    {
        List<int> notEmpty = new List<int>();
        int[] colors = game.field.numbersOfColors;
        // Index 0 is skipped as the empty color; returning 0 when no color remains makes the next
        // candy empty.
        for (int i = 1; i < colors.Length; ++i)
        {
            if (colors[i] != 0)
            {
                notEmpty.Add(i);
            }
        }
        if (notEmpty.Count == 0)
            return 0;
        return YRandom.Rand(notEmpty.ToArray());
    }
}
