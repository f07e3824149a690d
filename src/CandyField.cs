/*
 * Keeps the hexagonal grid of candies in two forms. One is the row objects: one CandyRow per row
 * and one Candy per cell. The other is the colour matrix _field, where odd rows are stored one
 * column to the right and colour 0 means empty. SetField, CreateRow and SetRow build the rows.
 * AddCandy and AddNewCandyTop turn a hit into a grid cell and write the shot's colour there. If
 * that colour joins a same-colour group of three or more, the group is cleared, along with every
 * candy no longer connected to the top row. Initialize must run before rows are added.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Gartera;
using Gartera.Geometry;

public class CandyField : MonoBehaviour
{
    /// <summary>
    /// Smallest same-colour group, counting the candy just placed, that _CheckForDestroy accepts
    /// for clearing.
    /// </summary>
    private const int _destroyNumber = 3;

    private Game _game = null;
    private bool _isDestroy = false;
    /// <summary>
    /// Number of cells per colour, indexed by colour and sized colours+1 by Initialize; index 0
    /// counts empty cells, which CandyNumbers leaves out.
    /// </summary>
    private int[] _numbersOfColors = null;
    [SerializeField]
    private AnimationClip _destroyAnim = null;
    [SerializeField]
    private ObjectEvent _onDestroy = null;
    /// <summary>
    /// _field[row][col] mirrors the row objects with one extra padding slot per row; odd rows start
    /// at column 1, so the child index is col minus row%2.
    /// </summary>
    private List<List<int>> _field = null;
    /// <summary>
    /// Count of DestroyEnding coroutines still pending; WaitingForDestroy clears _isDestroy once it
    /// reaches 0.
    /// </summary>
    private int _destroyingNumber = 0;
    
    /// <summary>
    /// Neighbour offsets for the flood fills, picked by row parity; x is the row offset and y the
    /// column offset in _field. Even rows reach columns c and c+1 in the rows above and below, odd
    /// rows c-1 and c, matching the one-column shift of odd rows.
    /// </summary>
    private List<Point>[] _maskNeighbor =
    { 
        new List<Point>
        {
            new Point(0, -1), new Point(-1, 0), new Point(-1, 1),
            new Point(0, 1), new Point(1, 0), new Point(1, 1)
        },
        new List<Point>
        {
            new Point(0, -1), new Point(-1, -1), new Point(-1 ,0),
            new Point(0, 1), new Point(1, -1), new Point(1, 0)
        }
    };


    public GameObject field
    {
        get
        {
            return gameObject;
        }
    }
    public float destroyTime
    {
        get
        {
            // Clip length plus a 0.05 s margin; DestroyEnding waits this long before stopping the
            // clip, and Game uses it to delay the next level.
            return _destroyAnim.length + 0.05f;
        }
    }
    public bool isDestroy
    {
        get
        {
            return _isDestroy;
        }
    }
    public int[] numbersOfColors
    {
        get
        {
            return _numbersOfColors;
        }
    }


    /// <summary>
    /// Must precede SetRow, which indexes _numbersOfColors by candy colour, so colours 0 to
    /// complexity.colors each need a slot.
    /// </summary>
    public void Initialize(Game game)
    {
        _game = game;
        _numbersOfColors = new int[_game.complexity.colors + 1];
    }

    public void SetRow(GameObject row, Game.LocationConfig locationCnfg)
    {
        // The new row's index is the number of rows already attached, so rows must be added top to
        // bottom. Odd rows get the mirrored x offset and each row sits betweenRows lower; with the
        // default config the third row (nrows 2) lands at x -0.26, y -1.74.
        int nrows = gameObject.transform.childCount;
        int shift = nrows % 2;
        float locx = locationCnfg.startRowPosAtField;
        locx = (shift == 1) ? -locx : locx;
        row.GetComponent<CandyRow>().row = nrows;
        row.GetComponent<CandyRow>().shift = shift;
        Vector3 loc = row.transform.position;
        loc.x = locx;
        loc.y = nrows * -locationCnfg.betweenRows;
        row.transform.parent = gameObject.transform;
        row.transform.localPosition = loc;
        int c = row.transform.childCount;
        for(int i = 0 ; i < c ; i++)
        {
            // Every candy gets the clip under the name "Destroy", which _DestroyCandy plays.
            row.transform.GetChild(i).GetComponent<Animation>().AddClip(_destroyAnim, "Destroy");
        }

        // Colour counts are kept only outside test mode.
        if (!_game.test)
        {
            for(int i = 0 ; i < c ; i++)
            {
                _numbersOfColors[row.transform.GetChild(i).GetComponent<Candy>().color]++;
            }
        }
    }

    public void UpdateRows(Game.LocationConfig locationCnfg)
    {
        // Recomputes row number, parity and position from each child's current sibling order,
        // flipping the sign of x per row as SetRow does, so the layout follows the children's
        // order whatever indices SetRow assigned.
        Vector3 loc = new Vector3(locationCnfg.startRowPosAtField, 0f, 0f);
        Transform _child = null;
        for (int row = 0; row < gameObject.transform.childCount; ++row)
        {
            _child = gameObject.transform.GetChild(row);
            _child.GetComponent<CandyRow>().row = row;
            _child.GetComponent<CandyRow>().shift = row % 2;
            _child.localPosition = loc;
            loc.y += -locationCnfg.betweenRows;
            loc.x = -loc.x;
        }
    }

    public void UpdateField()
    {
        // Rebuilds the colour matrix from the row objects through GetField.
        _field = YConvert.ToList2(GetField());
    }

    public GameObject CreateRow(int[] candiesNum, Game.LocationConfig locationCnfg)
    {
        // Prefabs come from Resources; the row is returned unparented for SetRow to attach.
        GameObject candy_pref = Resources.Load<GameObject>("Game/Candy");
        GameObject candy;
        GameObject row = Resources.Load<GameObject>("Game/Row");
        float pos = locationCnfg.startPosAtRow;
        row = Instantiate(row);
        for (int i = 0; i < candiesNum.Length; i++)
        {
            int n = candiesNum[i];
            // nCandies counts only non-zero entries, but every entry, empty ones included, gets a
            // Candy object so child indices stay equal to columns.
            if (n != 0)
                row.GetComponent<CandyRow>().nCandies++;
            _SetCandy(row, pos, candy = Instantiate(candy_pref));
            _SetCandyColor(candy, n);
            candy.GetComponent<Candy>().column = i;
            // Cells are betweenCells apart from startPosAtRow; with the defaults column 4 sits at
            // -0.448 + 4*0.112 = 0.
            pos += locationCnfg.betweenCells;
        }
        return row;
    }

    private void RemoveEmptyRows()
    {

    }

    private void _SetCandy(GameObject row, float pos, GameObject candy)
    {
        candy.transform.parent = row.transform;
        candy.transform.localPosition = new Vector3(pos, 0f, -0.1f);
    }

    private void _SetCandyColor(GameObject candy, int color)
    {
        candy.GetComponent<Candy>().color = color;
        // SendMessage invokes the candy's Update methods at once, so the new colour is applied
        // without waiting for the frame loop.
        candy.SendMessage("Update");
    }

    public int[,] GetField()
    {
        // Width comes from the first row's child count and every row is read with it. Example: two
        // rows of three give a 2x4 matrix, row 0 in columns 0-2 with column 3 zero, row 1 in
        // columns 1-3 with column 0 zero.
        if (gameObject.transform.childCount == 0)
            return new int[0, 0];
        int shift = 0;
        int ncol = gameObject.transform.GetChild(0).childCount;
        int[,] field = new int[gameObject.transform.childCount, ncol + 1];
        Transform row;
        for (int i = 0; i < gameObject.transform.childCount; i++)
        {
            row = gameObject.transform.GetChild(i);
            shift = i % 2;
            for (int j = shift; j < ncol + shift; j++)
            {
                field[i, j] = row.GetChild(j - shift).GetComponent<Candy>().color;
            }
        }
        return field;
    }

    public void SetField(int[,] field, Game.LocationConfig localCnfg)
    {
        // The matrix is stored as given before any row is built; its last column is the padding
        // slot, so each row object gets width-1 candies, read from column 0 on even rows and
        // column 1 on odd rows.
        _field = YConvert.ToList2(field);
        int nrow = field.GetLength(0);
        int ncol = field.GetLength(1) - 1;
        for (int i = 0; i < nrow; i++)
        {
            int _shift = (i % 2 == 0) ? 0 : 1;
            int[] row = new int[ncol];
            for (int j = _shift; j < ncol + _shift; j++)
            {
                row[j - _shift] = field[i, j];
            }
            SetRow(CreateRow(row, localCnfg), localCnfg);
        }
        // Renumbers and repositions all rows once they are attached.
        UpdateRows(localCnfg);
    }

    public void ClearField(bool testmode = false)
    {
        // Runs from the last child down so indices still to visit are not shifted when
        // DestroyImmediate removes a child at once.
        for (int i = gameObject.transform.childCount - 1; i >= 0; i--)
        {
            DestroyRow(i, testmode);
        }
    }

    public void DestroyRow(int number, bool testmode = false)
    {
        // Destroy only takes effect at the end of the frame and leaves childCount unchanged until
        // then; tests use DestroyImmediate.
        if (testmode)
        {
            DestroyImmediate(gameObject.transform.GetChild(number).gameObject);
        }
        else
        {
            Destroy(gameObject.transform.GetChild(number).gameObject);
        }
    }

    public void SetCandy(Point pos, GameObject candy)
    {
        // pos.x is the row and pos.y the child column. At most one row past the end can be
        // created: it gets CPR empty candies and a zero row of CPR+1 slots in _field.
        if (pos.x > transform.childCount)
        {
            throw new UnityException("Set Candy: rowpos > rowcount");
        }
        if (pos.x == transform.childCount)
        {
            SetRow(CreateRow(YMem.Set<int>(new int[_game.complexity.CPR], 0), _game.locationCnfg), _game.locationCnfg);
            _field.Add(YMem.CreateList1<int>(_game.complexity.CPR+1, 0));
        }
        // The shot's colour is copied into the existing cell object; the matrix is then written
        // directly because _SetCandyAtRow has already adjusted the colour counts.
        _SetCandyAtRow(transform.GetChild(pos.x).gameObject, pos.y, candy.GetComponent<Candy>());
        _field[pos.x][pos.y+pos.x%2] = candy.GetComponent<Candy>().color;
    }
    
    private void _SetAndCheck(Point point, GameObject newCandy)
    {
        SetCandy(point, newCandy);
        // _isDestroy is reset on every placement and set again only when a group is cleared; the
        // matrix column is the child column plus row parity.
        _isDestroy = false;
        if (_CheckForDestroy(point.x, (point.y+point.x%2)))
        {
            Debug.Log("Destroy");
            _isDestroy = true;
            _DestroyCandies(point.x, (point.y+point.x%2));
        }
    }

    public void AddCandy(GameObject newCandy, GameObject borderCandy, Vector2 tpoint)
    {
        // The side of borderCandy that tpoint falls on picks the neighbour cell, with position
        // read as row x and child column y, as SetCandy takes it. Left and right stay in the row.
        // Diagonals change row and, because odd rows are offset, move the column only on even rows
        // going left or odd rows going right. Example: from row 2, column 3, TOP_RIGHT gives (1,3)
        // and BOTTOM_LEFT gives (3,2).
        Circle.SegmentPoint relpoint = Circle.CalcSegmentPoint(borderCandy.transform.position, tpoint);
        Point _point = borderCandy.GetComponent<Candy>().position;
        Debug.Log("Segment: " + relpoint);
        switch(relpoint)
        {
            case Circle.SegmentPoint.TOP_LEFT:
            {
                if (_point.x % 2 == 0)
                    _point.y -= 1;
                _point.x -= 1;
            }
            break;
            case Circle.SegmentPoint.LEFT:
            {
                _point.y -= 1;
            }
            break;
            case Circle.SegmentPoint.BOTTOM_LEFT:
            {
                if (_point.x % 2 == 0)
                    _point.y -= 1;
                _point.x += 1;
            }
            break;
            case Circle.SegmentPoint.TOP_RIGHT:
            {
                if (_point.x % 2 != 0)
                    _point.y += 1;
                _point.x -= 1;
            }
            break;
            case Circle.SegmentPoint.RIGHT:
            {
                _point.y += 1;
            }
            break;
            case Circle.SegmentPoint.BOTTOM_RIGHT:
            {
                if (_point.x % 2 != 0)
                    _point.y += 1;
                _point.x += 1;
            }
            break;
        }
        // Only the column is clamped, to 0..CPR-1; a row equal to the row count makes SetCandy
        // append a row.
        _point.y = Mathf.Min(_point.y, _game.complexity.CPR-1);
        _point.y = Mathf.Max(_point.y, 0);
        _SetAndCheck(_point, newCandy);
    }

    public void AddNewCandyTop(GameObject newCandy)
    {
        if (IsEmpty())
        {
            throw new UnityException("Empty field!");
        }

        Point _point = Point.zero;
        // Reparenting to row 0 first puts localPosition.x in the same space as startPosAtRow and
        // betweenCells.
        newCandy.transform.parent = transform.GetChild(0);
        int column = 0;
        float lcan = newCandy.transform.localPosition.x; // локальное положение шара
        Game.LocationConfig local = _game.locationCnfg;
        // Positions past either end snap to the edge columns. Otherwise the column grows while x
        // lies beyond the midpoint to the next cell. With the defaults, x 0 passes the midpoints
        // at -0.392, -0.28, -0.168 and -0.056 but not 0.056, giving column 4.
        if (lcan <= local.startPosAtRow)
            column = 0;
        else if (lcan >= -local.startPosAtRow)
            column = _game.complexity.CPR-1;
        else
        {
            while (lcan > (column+0.5f)*local.betweenCells+local.startPosAtRow)
                column++;
        }
        _point.y = column;
        _SetAndCheck(_point, newCandy);
    }

    private void _SetCandyAtRow(GameObject row, int column, Candy candy)
    {
        // The cell's old colour is uncounted and the shot's colour counted, then the shot object
        // is removed; only its colour remains in the grid.
        int _color = row.transform.GetChild(column).gameObject.GetComponent<Candy>().color;
        row.transform.GetChild(column).gameObject.GetComponent<Candy>().color = candy.color;
        _numbersOfColors[_color]--;
        _numbersOfColors[candy.color]++;
        YGameObject.Destroy(candy.gameObject, false);
    }

    /// <summary>
    /// Keeps _numbersOfColors in step with each matrix write.
    /// </summary>
    private void _SetCandyColorAtField(int r, int c, int color)
    {
        _numbersOfColors[_field[r][c]]--;
        _field[r][c] = color;
        _numbersOfColors[color]++;
    }

    private bool _IsValidPoint(Point p)
    {
        // The column may equal CPR because matrix rows have CPR+1 slots; padding slots hold 0.
        if (p.y < 0 || p.y > _game.complexity.CPR)
        {
            return false;
        }
        if (p.x < 0 || p.x >= _field.Count)
        {
            return false;
        }
        return true;
    }

    private bool _CheckForDestroy(int r, int c)
    {
        // An empty field has no group to clear.
        if (IsEmpty())
            return false;
        Queue<Point> q = _GetDestroyedCandies(r, c);
        return q.Count >= _destroyNumber;
    }

    private Queue<Point> _GetDestroyedCandies(int r, int c, int mode = 0)
    {
        // Mode 0 uses _DfsColorNumber and any other value _BfsColorNumber; both collect the same
        // connected same-colour cells, start included, in different orders.
        bool[,] was = new bool[_field.Count, _field[0].Count];
        Queue<Point> q = new Queue<Point>();
        if (mode == 0)
            _DfsColorNumber(r, c, was, _field[r][c], q);
        else// MODE.BFS
        {
            q.Enqueue(new Point(r, c));
            was[r, c] = true;
            _BfsColorNumber(r, c, was, _field[r][c], q);
        }

        return q;
    }

    private void _DfsColorNumber(int r, int c, bool[,] was, int color, Queue<Point> q)
    {
        // Marking on entry queues each cell once however many neighbours reach it; recursion depth
        // can grow to the size of the group.
        if (was[r, c])
            return;
        was[r, c] = true;
        q.Enqueue(new Point(r, c));
        foreach(Point p in _maskNeighbor[r % 2])
        {
            Point _pp = new Point(p.x + r, p.y + c);
            if (!_IsValidPoint(_pp))
            {
                continue;
            }
            if (_field[_pp.x][_pp.y] == color)
            {
                _DfsColorNumber(_pp.x, _pp.y, was, color, q);
            }
        } 
    }

    private void _BfsColorNumber(int r, int c, bool[,] was, int color, Queue<Point> q)
    {
        // Queues every unvisited same-colour neighbour of (r, c) before recursing into any of
        // them, so each cell's ring is added as one batch.
        List<Point> qq = new List<Point>();
        foreach(Point p in _maskNeighbor[r % 2])
        {
            Point _pp = new Point(p.x + r, p.y + c);
            if (!_IsValidPoint(_pp))
            {
                continue;
            }
            if (_field[_pp.x][_pp.y] == color && !was[_pp.x, _pp.y])
            {
                qq.Add(_pp);
                was[_pp.x, _pp.y] = true;
            }
        }
        foreach(Point p in qq)
        {
            q.Enqueue(p);
        }
        foreach(Point p in qq)
        {
            _BfsColorNumber(p.x, p.y, was, color, q);
        }
    }

    private void _DfsMarksCandies(int r, int c, bool[,] was, int[,] marks)
    {
        // Floods from the top row through non-empty cells; an empty cell is marked visited but
        // stops the spread, and reached candies get mark 2.
        if (was[r, c])
            return;
        was[r, c] = true;
        if (_field[r][c] == 0)
            return;
        marks[r, c] = 2;
        foreach(Point p in _maskNeighbor[r % 2])
        {
            Point _pp = new Point(p.x + r, p.y + c);
            if (!_IsValidPoint(_pp))
            {
                continue;
            }
            _DfsMarksCandies(_pp.x, _pp.y, was, marks);
        }
    }

    private Queue<Point> _MarksCandies()
    {
        // Floods from every top-row slot, then returns each non-empty cell the flood did not
        // reach: the candies no longer hanging from the top.
        bool[,] was = new bool[_field.Count, _field[0].Count];
        int[,] marks = new int[_field.Count, _field[0].Count];
        // mark candies
        for (int i = 0 ; i < _game.complexity.CPR+1 ; i++)
        {
            if (!was[0, i])
            {
                _DfsMarksCandies(0, i, was, marks);
            }
        }
        Queue<Point> q = new Queue<Point>();
        for (int i = 0 ; i < _field.Count ; i++)
        {
            for (int j = 0; j < _game.complexity.CPR+1 ; j++)
            {
                if (_field[i][j] != 0 && marks[i, j] == 0)
                {
                    q.Enqueue(new Point(i, j));
                }
            }
        }
        return q;
    }

    private void _DestroyCandies(int r, int c)
    {
        // The group is emptied in the matrix first so _MarksCandies sees the gap and reports the
        // candies it detached.
        Queue<Point> q = _GetDestroyedCandies(r, c, 1);
        foreach(Point p in q)
        {
            _SetCandyColorAtField(p.x, p.y, 0);
        }
        Queue<Point> qq = _MarksCandies();
        foreach(Point p in q)
        {
            _DestroyCandy(p.x, p.y);
        }
        // Set after the first coroutines start, which works because DestroyEnding waits before
        // decrementing.
        _destroyingNumber = q.Count + qq.Count;
        foreach(Point p in qq)
        {
            _DestroyCandy(p.x, p.y);
            _SetCandyColorAtField(p.x, p.y, 0);
        }
        // The listener receives the total removed: group plus detached candies.
        _onDestroy.Call(_destroyingNumber);
        StartCoroutine(WaitingForDestroy()); 
    }

    private void _DestroyCandy(int r, int c)
    {
        // The scale is saved before the clip plays and restored after it. The object stays in its
        // row and is emptied only by setting its colour to 0.
        Vector3 locsize = GetCandy(r, c).gameObject.transform.localScale;
        GetCandy(r, c).gameObject.GetComponent<Animation>().Play("Destroy");
        StartCoroutine(DestroyEnding(r, c, locsize, destroyTime));
    }

    private IEnumerator DestroyEnding(int r, int c, Vector3 locsize, float time)
    {
        // The matrix entry is already 0; the Candy object's colour is zeroed only after
        // destroyTime, and the scale is restored 0.05 s later.
        yield return new WaitForSeconds(time);
        GetCandy(r, c).gameObject.GetComponent<Animation>().Stop();
        GetCandy(r, c).color = 0;
        yield return new WaitForSeconds(0.05f);
        GetCandy(r, c).gameObject.transform.localScale = locsize;
        _destroyingNumber--;
    }

    private IEnumerator WaitingForDestroy()
    {
        // Polls every 0.1 s; Game's reload and dead-line checks wait on isDestroy.
        while (_destroyingNumber != 0)
        {
            yield return new WaitForSeconds(0.1f);
        }
        _isDestroy = false;
    }

    public bool IsEmpty()
    {
        // True when there are no rows or every counted cell is colour 0.
        return _field.Count == 0 || CandyNumbers() == 0;
    }

    public int CandyNumbers()
    {
        int ans = 0;
        foreach(int x in _numbersOfColors)
        {
            ans += x;
        }
        ans -= _numbersOfColors[0];
        return ans;
    }

    public CandyRow GetRow(int row)
    {
        return transform.GetChild(row).GetComponent<CandyRow>();
    }

    public Candy GetCandy(int row, int column)
    {
        int _shift = row % 2;
        // Turns a matrix column into a child index by removing the row parity.
        return transform.GetChild(row).GetComponent<CandyRow>().GetCandy(column-_shift);
    }
}
