/*
 * Builds a random starting grid of candy colors row by row on an offset layout, steering each new
 * cell's color by the sizes of the same-colored groups it would touch. Row 0 is random; each later
 * cell looks at its left neighbor and two cells above, sums group sizes per color, weights the
 * colors with a piecewise quadratic curve, and then merges into matching groups in _dsu, whose
 * sizes sit in _number at each group's root. _Normalize finally strips the padding columns.
 */
using UnityEngine;
using System.Collections.Generic;
using Gartera;
using Gartera.YMathf;
using Gartera.Algorithms;

[System.Serializable]
public class FieldGenerator{

    /// <summary>
    /// Shape of the weight curve used by _GetProb: y0 is the weight for size 0, and as _InitFunc
    /// builds it the curve passes y1 at size 1, peaks at yMax at size xMax and falls to 0 at size
    /// xy0.
    /// </summary>
    [System.Serializable]
    public struct Config
    {
        public int y0;
        public int y1;
        public int yMax;
        public int xMax;
        public int xy0;
        public int threshold;
    }

    private int[,] _field;
    private int[,] _number;
    private int _startField = 1;
    private int _endField;
    private Complexity _complexity;
    private Config _config;
    private Quadratic _funcTMax;
    private Quadratic _funcFMax;

    /// <summary>
    /// Offsets (row, column) of cells already generated: the left cell and two cells in the row
    /// above. Index 1 serves shifted rows, where the cells above are at columns i-1 and i; index 0
    /// serves unshifted rows, where they are at i and i+1.
    /// </summary>
    private List<Point>[] _mask = new List<Point>[2] { new List<Point>() {
                                                            new Point(0, -1),
                                                            new Point(-1, 0),
                                                            new Point(-1, 1)},
                                                       new List<Point>() {  new Point(0, -1), 
                                                            new Point(-1, -1), 
                                                            new Point(-1, 0)}};
    private DSU<Point> _dsu;    

    public int[,] Generate(Complexity complexity, Config cnfg)
    {
        _Initialize(complexity, cnfg);

        return _Normalize(_GenerateField());
    }

    /// <summary>
    /// Drops column 0 and the last column; with CPR 9 a width of 12 becomes 10, unshifted rows land
    /// in columns 0..8 and shifted rows in 1..9.
    /// </summary>
    private int[,] _Normalize(int[,] field)
    {
        var rows = field.GetLength(0);
        var cols = field.GetLength(1);

        var newField = new int[rows, cols - 2];

        for (int i = 0; i < rows; ++i)
        {
            for (int j = 1; j < cols - 1; ++j)
            {
                newField[i, j - 1] = field[i, j];
            }
        }

        YDebug.Log(_dsu.ToString(), "DSU");
        YDebug.Log(_number, "NUMBER");

        return newField;
    }

    private void _Initialize(Complexity complexity, Config cnfg)
    {
        _complexity = complexity;
        _config = cnfg;

        _InitField();
        _InitFunc();
    }

    private void _InitField()
    {
        // The three extra columns keep every mask lookup in range and read as 0, which
        // _GenerateRow treats as no neighbor; _endField is one past the last real column of an
        // unshifted row.
        _field = new int[_complexity.rows, _complexity.CPR + 3];
        _number = new int[_complexity.rows, _complexity.CPR + 3];
        _endField = _complexity.CPR + _startField;
        _dsu = new DSU<Point>();

        YMem.Set(_number, 1);
        for (int i = _startField; i < _endField; ++i)
        {
            _field[0, i] = Random.Range(1, _complexity.colors + 1);
            _dsu.Make_set(new Point(0, i));
        }

        Point root = new Point(0, 0);
        // Equal adjacent colors in row 0 are merged from left to right, adding the count stored at
        // cell i-1 into the root.
        for (int i = _startField + 1; i < _endField; ++i)
        {
            if (_field[0, i] == _field[0, i - 1])
            {
                Point x = new Point(0, i); Point y = new Point(0, i - 1);
                _dsu.Union_set(x, y);
                root = _dsu.Find_set(x); 
                _number[root.x, root.y] += _number[y.x, y.y];
            }
        }
        
    }

    /// <summary>
    /// Read as a*x^2+b*x+c, both curves equal a(x-xMax)^2+yMax and peak at yMax when x is xMax; the
    /// first passes y1 at x=1 and the second reaches 0 at x=xy0. Mathf.Pow returns a float, so
    /// neither division is an integer one.
    /// </summary>
    private void _InitFunc()
    {
        float a = (_config.y1 - _config.yMax)/Mathf.Pow(1 - _config.xMax, 2);
        float b = - 2*a*_config.xMax;
        float c = _config.yMax + a*Mathf.Pow(_config.xMax, 2);

        _funcTMax = new Quadratic(a, b, c);

        a = (0 - _config.yMax) / 
            Mathf.Pow( _config.xy0 - _config.xMax, 2);
        b = -2 * a * _config.xMax;
        c = _config.yMax + a * Mathf.Pow(_config.xMax, 2);

        _funcFMax = new Quadratic(a, b, c);
    }

    private int[,] _GenerateField()
    {
        // Row 0 is unshifted, so row 1 starts shifted and the rows then alternate.
        int start = 1; // odd

        for (int i = 1; i < _complexity.rows; ++i)
        {
            _GenerateRow(start, i);
            start = (start + 1) % 2;
        }
        
        return _field;
    }

    private void _GenerateRow(int start, int r)
    {
        Dictionary<Point, int> roots = new Dictionary<Point, int>();
        Dictionary<int, int> types = new Dictionary<int, int>();

        // A shifted row covers columns 2..CPR+1 instead of 1..CPR.
        for (int i = _startField + start; i < _endField + start; ++i)
        {
            roots.Clear();
            types.Clear();
            _dsu.Make_set(new Point(r, i));
            
            // find roots
            foreach (Point p in _mask[start])
            {
                var curPoint = p;
                curPoint.x += r;
                curPoint.y += i;

                // Padding and cells not yet generated hold 0 and are skipped; neighbors in the
                // same group share a root and are counted once.
                if (_field[curPoint.x, curPoint.y] == 0) 
                    continue;
                
                curPoint = _dsu.Find_set(curPoint);
                if ( !roots.ContainsKey( _dsu.Find_set(curPoint) ) )
                {
                    roots.Add(curPoint, _number[curPoint.x, curPoint.y]);
                }
            }

            // find types
            foreach (var item in roots)
            {
                Point p = item.Key;
                if (!types.ContainsKey(_field[p.x, p.y]))
                {
                    types.Add(_field[p.x, p.y], 0);
                }
                // Sums group sizes per color: a color-2 group of 3 above and a separate color-2
                // group of 2 on the left give types[2] = 5.
                types[_field[p.x, p.y]] += _number[p.x, p.y];
            }

            _field[r, i] = _GenerateCell(types);

            _UpdateField(r, i, start);
        }
    }

    private int _GenerateCell(Dictionary<int, int> types)
    {
        bool isExists = false;
        // Once any touching color's total reaches threshold, every other color is added with size
        // 0 so it gets weight y0; otherwise only the touching colors compete.
        foreach (KeyValuePair<int, int> item in types)
        {
            if (item.Value >= _config.threshold)
            {
                isExists = true;
                break;
            }
        }
        if (isExists)
                types = _AddZeroType(types);
        Dictionary<int, float> absProb = new Dictionary<int, float>();
        foreach (KeyValuePair<int, int> item in types)
        {
            absProb.Add(item.Key, _GetProb(item.Value));
        }

        return YRandom.AbsProb(absProb);
    }

    private Dictionary<int, int> _AddZeroType(Dictionary<int, int> types)
    {
        Dictionary<int, int> newTypes = new Dictionary<int, int>(types);
        for (int i = 1; i < _complexity.colors + 1; ++i)
        {
            if (!types.ContainsKey(i))
            {
                newTypes.Add(i, 0);
            }
        }
        return newTypes;
    }

    private void _UpdateField(int r, int c, int maskNum)
    {
        foreach (Point p in _mask[maskNum])
        {
            var curPoint = p;
            curPoint.x += r;
            curPoint.y += c;

            if (_field[curPoint.x, curPoint.y] == _field[r, c])
            {
                // Each same-colored neighbor in a different group is merged with the new cell, and
                // _number at the cell's root from before the merge is added at the root found
                // after it.
                Point s = _dsu.Find_set(new Point(r, c));
                curPoint = _dsu.Find_set(curPoint);

                if (curPoint == s)
                {
                    continue;
                }

                _dsu.Union_set(curPoint, new Point(r, c));
                curPoint = _dsu.Find_set(new Point(r, c));
                _number[curPoint.x, curPoint.y] += _number[s.x, s.y];
            }
        }
    }

    private float _GetProb(float x)
    {

        // Sizes at or past xy0 get weight 0, so that color cannot grow the group further. With y0
        // 2, xMax 3, yMax 9 and xy0 10, size 0 gives 2, size 3 gives 9 and size 10 gives 0.
        if (x < 0 || x >= _config.xy0)
            return 0;
        if (x == 0)
            return _config.y0;
        if (x <= _config.xMax)
        {
            return _funcTMax.F(x);
        }
        return _funcFMax.F(x);
    }
}
