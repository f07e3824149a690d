/*
 * Holds one field row's index, parity shift and candy count, set by CandyField.SetRow and
 * UpdateRows, and reaches its cells by child index.
 */
using UnityEngine;

public class CandyRow : MonoBehaviour
{
    private int _row = 0, _nCandies = 0, _shift = 0;


    public int row
    {
        get
        {
            return _row;
        }
        set
        {
            _row = value;
        }
    }
    public int nCandies
    {
        get
        {
            return _nCandies;
        }
        set
        {
            _nCandies = value;
        }
    }
    public int shift
    {
        get
        {
            return _shift;
        }
        set
        {
            _shift = value;
        }
    }
    public CandyField field
    {
        get
        {
            // Assumes the row object is parented to the CandyField object.
            return transform.parent.GetComponent<CandyField>();
        }
    }


    public Candy GetCandy(int iter)
    {
        return transform.GetChild(iter).GetComponent<Candy>();
    }

    public int GetNumOfCandies()
    {
        // Recounts children whose colour is not 0 and stores the result in nCandies as well as
        // returning it.
        _nCandies = 0;
        int c = transform.childCount;
        for(int i = 0 ; i < c ; i++)
        {
            Candy candy = transform.GetChild(i).GetComponent<Candy>();
            if (candy.color != 0)
                _nCandies++;
        }
        return _nCandies;
    }
}
