/*
 * A fired candy that attaches itself to the field on its first hit with another candy or the top
 * border, then asks the game to reload; if it falls, it removes itself and reloads the cannon.
 */
using UnityEngine;

public class ActiveCandy : MonoBehaviour {

	public Cannon cannon;
	private float _maxY;
	private float _curY;
	private bool _isActive = true;

	public bool isActive {
		get {
			return _isActive;
		}
	}

	void OnCollisionEnter2D(Collision2D collision) {
		Candy candy = collision.gameObject.GetComponent<Candy> ();
		if(candy != null) {
			if(_isActive) {
				_isActive = false;
				try {
					cannon.game.field.AddCandy(this.gameObject, collision.gameObject, collision.contacts [0].point);

				} catch(System.Exception) {
					Repair ();
				}
			}
		}

		if (collision.gameObject.name == "top") {
			if(_isActive) {
				_isActive = false;
				try {
					cannon.game.field.AddNewCandyTop (this.gameObject);
				} catch(System.Exception) {
					Repair ();
				}
			}
		}
		// A hit that attached nothing, such as a side wall, leaves the candy active and is
		// reported as a border touch.
		if (!_isActive) {
			cannon.game.Reload();
		} else {
			cannon.game.SendMessage("OnCandyTouchBorder");
		}

	}
	void Start() {
		_maxY = this.transform.position.y;
		_curY = this.transform.position.y;
	}
	void Update() {
		_maxY = Mathf.Max (_maxY, this.transform.position.y);
		// Any drop below the highest point reached counts as falling.
		if (_maxY - this.transform.position.y > 0.0001f) {
			if (cannon != null) {
				Repair ();
			}
		}
	}

	void Repair() {
		DestroyObject (this.gameObject);
		cannon.ReloadNow ();
	}

}
