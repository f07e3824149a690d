/*
 * Shows one candy sprite whose look follows an integer color, applied lazily: setting color only
 * stores the request, and Update, which also runs in the editor, clamps it, loads the shared
 * textures on first need, and switches the sprite, alpha and collider. Color 0 means an empty slot
 * and color k uses texture k-1. Its grid position comes from the parent CandyRow and its field
 * from the grandparent CandyField.
 */
using UnityEngine;
using Gartera;

[ExecuteInEditMode]
[RequireComponent(typeof(SpriteRenderer))]
public class Candy : MonoBehaviour {
    private static Texture2D[] _candies = null;

    [SerializeField] private int _color;

    private bool _isempty = false;
    private int _column = 0;
    private int _curColor = -1;

    /// <summary>
    /// The getter returns the last applied color, so right after a set it still reports the old
    /// value until Update runs.
    /// </summary>
    public int color {
        set
        {
            _color = value;
        }
        get
        {
            return _curColor;
        }
    }

	public CandyField field {
        get
        {
            return transform.parent.parent.gameObject.GetComponent<CandyField>();
        }
    }

	public Point position {
        get
        {
            return new Point(transform.parent.GetComponent<CandyRow>().row, _column);
        }
    }

    public int column {
        get
        {
            return _column;
        }
        set
        {
            _column = value;
        }
    }

    private void Update()
    {
        if (_curColor == _color)
        {
            return;
        }
        // init candies textures
        if (_candies == null || _candies.Length == 0)
        {    
            InitCandiesTextures();
        }
        _curColor = _color;

        _ValidateColor();

        if ( _curColor == 0 )
        {
            _SetEmpty();
        }
        else
        {
            _SetColor();   
        }
    }

    public void Activate()
    {
        GetComponent<CircleCollider2D>().enabled = true;
    }

    public void Deactivate()
    {
        GetComponent<CircleCollider2D>().enabled = false;
    }

    private void _SetEmpty()
    {
        Deactivate();
        _SetSprite(GetComponent<SpriteRenderer>(), _candies[0]);
        var color = GetComponent<SpriteRenderer>().color;
        // Empty cells are fully transparent while playing and half transparent in the editor, and
        // their collider is off so shots pass through.
        color.a = Application.isPlaying ? 0 : 0.5f;
        GetComponent<SpriteRenderer>().color = color;
        _isempty = true;
    }

    private void _SetColor()
    {
        Activate();
        _SetSprite(GetComponent<SpriteRenderer>(), _candies[_curColor - 1]);
        var color = GetComponent<SpriteRenderer>().color;
        color.a = 1;
        GetComponent<SpriteRenderer>().color = color;
        _isempty = false;
    }

    private void _SetSprite(SpriteRenderer spriteRenderer, Texture2D texture)
    {
        spriteRenderer.sprite = Sprite.Create(texture,
                        new Rect(0, 0, texture.width, texture.height),
                        new Vector2(0.5f, 0.5f));
    }

    /// <summary>
    /// Clamps into 0.._candies.Length and writes the clamped value back to _color so Update does
    /// not apply it again; with 6 textures a request of 9 becomes 6 and -2 becomes 0.
    /// </summary>
    private void _ValidateColor()
    {
        if (_curColor < 0)
        {
            _curColor = _color = 0;
        }
        if (_curColor > _candies.Length)
        {
            _curColor = _color = _candies.Length;
        }
    }

    /// <summary>
    /// Keeps only the assets at even positions of the Candies resource folder, so 12 assets yield 6
    /// textures; each kept asset must be a Texture2D or the cast throws.
    /// </summary>
    private static void InitCandiesTextures()
    {
        object[] assets = Resources.LoadAll("Candies");
        _candies = new Texture2D[assets.Length/2];

        for (int j = 0; j < assets.Length; j += 2)
        {
            _candies[j/2] = (Texture2D)assets[j];
        }
    }
}
