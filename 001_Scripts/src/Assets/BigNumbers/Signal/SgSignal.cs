/*
 * Stores a width-by-height grid of values of any type in one flat row-major array, where cell (x,
 * y) lives at index x + y * width. The Create overloads set the size and either allocate a new
 * array or adopt one the caller gives. Get and Set read and write single cells. The fill helpers
 * paint a value over all cells, the border, a rectangle, a line, a disk, a capsule, a point list
 * or a float mask. SetDisk and SetCapsule build on SetRect and SetLine. An optional PntIsInSet
 * predicate limits which covered cells are actually written.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using UnityEngine;

/// <summary>
/// Shows the size and element type in the debugger instead of the raw array.
/// </summary>
[DebuggerDisplay("SgSignal:({m_Width},{m_Height}) of type {m_Data.GetType().GetElementType()}")]
public class SgSignal<T>
{
    /// <summary>
    /// Predicate on grid coordinates; the fill methods write a cell only where it returns true.
    /// </summary>
    public delegate bool PntIsInSet(int x, int y);
        
    #region var
    /// <summary>
    /// Row-major cell storage; its length should equal width * height for every index computed here
    /// to land in range.
    /// </summary>
    public T[]	m_Data;
    int 		m_Width;
    int 		m_Height;
    #endregion

    #region create
    public SgSignal()
	{
                
    }
    public SgSignal(int width, int height)
    {
      Create(width, height);
    }
    public SgSignal(P2i size)
    {
        Create(size.x, size.y);
    }
    public SgSignal(int width, int height, T[] _Data)
	{
        Create(width, height, _Data);
    }

    public void Create(P2i size)
    {
        Create(size.x, size.y);
    }
    /// <summary>
    /// Allocates a fresh array; every cell starts at default(T).
    /// </summary>
    public void Create(int width, int height)
    {
        m_Width = width;
        m_Height = height;
        m_Data = new T[width*height];
    }
    /// <summary>
    /// Keeps the caller's array itself rather than a copy, so later writes are shared with the
    /// caller; it must hold at least width * height items.
    /// </summary>
    public void Create(int width, int height, T[] _Data)
	{
        m_Width = width;
        m_Height = height;
        m_Data = _Data;
    }
    #endregion
    #region get set
    public T[] GetData()
    {
        return m_Data;
    }
    public T Get(int N)
    {
        return m_Data[N];
    }
    public T Get(int X, int Y)
    {
        // No bounds check: an x at or beyond the width silently reads a cell on the next row
        // instead of failing.
        return m_Data[X + Y * m_Width];
    }
    public T Get(P2i P)
    {
        return m_Data[P.x + P.y * m_Width];
    }
    public void Set(int N, T Val)
    {
        m_Data[N] = Val;
    }
    public void Set(int X, int Y, T Val)
    {
        m_Data[X + Y * m_Width] = Val;
    }
    public void Set(P2i P,T Val)
    {
        m_Data[P.x + P.y * m_Width] = Val;
    }
            
    public int GetWidth()
    {
        return m_Width;
    }
    public int GetHeight()
    {
        return m_Height;
    }
    public int GetNb()
    {
        return m_Width * m_Height;
    }
    public P2i GetSize()
    {
        return new P2i(m_Width,m_Height);
    }
    public Rect GetRect()
    {
        return new Rect(0, 0,m_Width, m_Height);
    }
    public Rect2i GetRect2i()
    {
        return new Rect2i(0, 0,m_Width, m_Height);
    }
    #endregion

    #region Clone
    /// <summary>
    /// Array.Copy copies the elements one by one, so for reference types both signals point to the
    /// same objects.
    /// </summary>
    public SgSignal<T>	Clone()
	{
		SgSignal<T>	Dst_SG	=new SgSignal<T>(m_Width,m_Height);
		int			NbData	=GetNb();
		Array.Copy(m_Data,Dst_SG.m_Data,NbData);
		return Dst_SG;
	}
    #endregion
    #region set simple topo
    /// <summary>
    /// Without a predicate the flat array is filled directly; with one, every cell is visited by
    /// (x, y) so the predicate can be asked.
    /// </summary>
    public void SetAll(T Val, PntIsInSet TestFunc = null)
    {
        if (TestFunc == null)
        {
            for (int i = 0, NbD = GetNb(); i < NbD; i++)
            {
                m_Data[i] = Val;
        }
        }
        else
        {
            for (int y = 0; y < m_Height; y++)
        {
                for (int x = 0; x < m_Width; x++)
			{
                    if (TestFunc(x, y))
                    {
                        m_Data[x + y * m_Width] = Val;
                    }
                }
            }
        }
    }
    public void SetBorder(T Val, PntIsInSet TestFunc = null)
    {
        // X0 is the flat index where the last row starts, X1 the last column, Y1 the last row;
        // with one row, top and bottom are the same cells.
        int X0 = (m_Height - 1) * m_Width;
        int X1 = m_Width - 1;
        int Y1 = m_Height - 1;

        if (TestFunc == null)
        {
            for (int x = 0; x < m_Width; x++)
            {
                m_Data[x] = Val;
                m_Data[X0 + x] = Val;
            }
            // Left and right columns are written row by row; the corners are written a second
            // time, which does no harm.
            for (int y = 0; y < m_Height; y++)
            {
                int X2 = (y) * m_Width;
                m_Data[X2] = Val;
                m_Data[X2 + X1] = Val;
            }
        }
        else
        {
            for (int x = 0; x < m_Width; x++)
            {
                if (TestFunc(x, 0))
                {
                    m_Data[x] = Val;
                }
                if (TestFunc(x, Y1))
                {
                    m_Data[X0 + x] = Val;
                }
            }
            for (int y = 0; y < m_Height; y++)
            {
                int X2 = (y) * m_Width;
                if (TestFunc(0, y))
                {
                    m_Data[X2] = Val;
                }
                if (TestFunc(X1, y))
                {
                    m_Data[X2 + X1] = Val;
                }
            }
        }
    }
    public void SetRect(Rect _Rect, T Val, PntIsInSet TestFunc = null)
    {
        // The rectangle is first clipped to the grid, then widened outward to whole cells, so any
        // partly covered cell is filled. For example x = 1.5 with width 2 gives x0 = 1 and x1 =
        // ceil(3.5) = 4, so columns 1 to 3 are filled.
        Rect r = TalreLin.BigNumbers.Maths.RectUtil.Intersection(_Rect, GetRect());
        int x0 = Mathf.FloorToInt(r.x);
        int x1 = Mathf.CeilToInt(r.xMax);
        int y0 = Mathf.FloorToInt(r.y);
        int y1 = Mathf.CeilToInt(r.yMax);
        if(TestFunc==null)
        {
            for (int y = y0; y < y1; y++)
            {
                int X = y * m_Width;
                for (int x = x0; x < x1; x++)
                {
                    m_Data[X + x] = Val;
                }
            }
        }
        else
        {
            for (int y = y0; y < y1; y++)
            {
                int X = y * m_Width;
                for (int x = x0; x < x1; x++)
                {
                        if (TestFunc(x, y))
                        {
                            m_Data[X + x] = Val;
                        }
                }
            }
        }
    }

    public void SetLine(P2i _PStart, P2i _PEnd, T Val)
    {

        // Set does no bounds check, so each point the parser yields has to lie inside the grid
        // rectangle it is given.
        SgParser EdgeParser = new SgParser(_PStart, _PEnd,GetRect2i());
        foreach (P2i P in EdgeParser)
        {
            Set(P, Val);
        }

    }

    /// <summary>
    /// Draws a disk at each end and then parallel lines between them, shifted across the main
    /// direction. For example, from (0,0) to (10,2) with width 1.7, Dx dominates, width_int is 1,
    /// and lines are drawn at y offsets -1, 0 and 1.
    /// </summary>
    public void SetCapsule(P2i _PStart, P2i _PEnd, float _width, T Val)
    {
        SetDisk(_PStart, _width, Val);
        SetDisk(_PEnd, _width, Val);
        int Dx = _PEnd.x - _PStart.x;
        int Dy = _PEnd.y - _PStart.y;
        // If both ends are the same point, the two disks already cover the whole shape.
        if(Dx==0 && Dy==0)
        {
            return;
        }
        int width_int=Mathf.FloorToInt (_width);
        P2i startLine = new P2i();
        P2i endLine = new P2i(); ;
        if(Mathf.Abs(Dx)> Mathf.Abs(Dy))
        {
            for(int y=-width_int;y<=width_int;y++)
            {
                startLine.x = _PStart.x;
                endLine.x = _PEnd.x;
                startLine.y = _PStart.y + y;
                endLine.y = _PEnd.y + y;
                SetLine(startLine, endLine,Val);
            }
        }
        else
        {
            for (int x = -width_int; x <= width_int; x++)
            {
                startLine.x = _PStart.x + x;
                endLine.x = _PEnd.x + x;
                startLine.y = _PStart.y;
                endLine.y = _PEnd.y;
                SetLine(startLine, endLine,Val);
            }
        }
    }

    public void SetDisk(P2i _PCenter, float _Radius, T Val)
    {
        // The test includes the edge. With radius 1.5 around (5,5), cell (6,6) gives 1 + 1 = 2 ≤
        // 2.25 and is filled, while (3,5) gives 4 and is not.
        PntIsInSet TestFunc = delegate (int x, int y)
        {
            int Dx = x - _PCenter.x; int Dy = y - _PCenter.y; 
            return (Dx*Dx+Dy*Dy<=_Radius*_Radius); 
        };
        // The disk's bounding square limits the cells SetRect has to test.
        UnityEngine.Rect Rect = new UnityEngine.Rect(_PCenter.x-_Radius, _PCenter.y - _Radius, 2 * _Radius, 2 * _Radius);
        SetRect(Rect, Val, TestFunc);

    }

    public void SetLPnt(List<P2i> _LP,T Val)
    {
        int NbP = _LP.Count;
        Rect2i Rect = GetRect2i();
        for (int p = 0; p < NbP; p++)
        {
            P2i P = _LP[p];
            // Points outside the grid are skipped rather than written.
            if (Rect.Contains(P))
            {
                Set(P,Val);
            }
        }
    }
    public void SetMask (SgSignal<float> _Mask,T Val)
    {
        int NbP = GetNb();
        // Only the total cell count is compared, so a mask with the same count but different width
        // and height is accepted and matched by flat index.
        if( _Mask.GetNb() != NbP)
        {
            UnityEngine.Debug.Log("Error in SgSignal.SetMask. Mask has not the good size.");
            return;
        }
        for (int p = 0; p < NbP; p++)
        {
            // A mask value above zero marks the cell; zero and negative values leave it unchanged.
            if (_Mask.Get(p) > 0)
            {
                m_Data[p] = Val;
            }
        }

    }
    #endregion
}
