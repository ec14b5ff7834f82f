/*
 * Reuses instances of one prefab, parented under a container object; an object counts as free
 * while it is inactive. Instantiate takes a free object through Get, places it and activates it,
 * and Release deactivates it and returns it to the container. Delete destroys every pooled object
 * and the container.
 */
using System;
using UnityEngine;
using System.Collections.Generic;

public class ObjectPool
{
	private List<GameObject> m_Pool;
	private GameObject m_Prefab;
	private int loopIdx;

    private int m_ExpentionSize;

    private GameObject m_Container;
    private Transform m_ContainerTransform;

    /// <summary>
    /// Creates _InitialSize inactive copies and runs Initialisator on each; copies added later by
    /// expansion are not passed to it.
    /// </summary>
    public ObjectPool(GameObject _Prefab, int _InitialSize , int _ExpentionSize = 10, Action<GameObject> Initialisator = null )
	{
        m_Container = new GameObject( _Prefab.name + " Pool" );
        m_ContainerTransform = m_Container.transform;

        m_ExpentionSize = _ExpentionSize;
        loopIdx = 0;
        m_Prefab = _Prefab;
		m_Pool = new List<GameObject> ( _InitialSize );
		for (int i = 0; i < _InitialSize; i++)
		{
			GameObject go = GameObject.Instantiate(m_Prefab);
            go.SetActive(false);
            go.transform.parent = m_ContainerTransform;
            m_Pool.Add(go);

            if ( Initialisator != null )
            {
                Initialisator( go );
            }
        }
	}

    ~ObjectPool()
    {
        m_Pool.Clear();
    }

	private GameObject Get()
	{
		// Searches for an inactive object from loopIdx to the end, then wraps from 0 up to the
		// start, so each search resumes where the last one stopped.
		int start = loopIdx;
		bool Find = false;
		for ( ; loopIdx < m_Pool.Count; loopIdx++)
		{
			if (m_Pool[loopIdx].activeSelf ==false)
			{
				Find = true;
				break;
			}
		}
		if (!Find)
		{
			loopIdx = 0;
			for ( ; loopIdx < start; loopIdx++)
			{
				if (m_Pool[loopIdx].activeSelf == false)
				{
					Find = true;
					break;
				}
			}
		}
		// With none free, adds _ExpentionSize + 1 copies, since the loop runs from that size down
		// to 0, and returns the first new one: a full pool of 10 with size 10 grows to 21 and
		// returns index 10.
		if (!Find)
		{
            Debug.Log( "Need Pool Expention for the pool of " + m_Prefab.name );
            loopIdx = m_Pool.Count;
            for (int i = m_ExpentionSize; i >= 0; i--)
			{
				GameObject go = GameObject.Instantiate(m_Prefab);
                go.SetActive(false);
                go.transform.parent = m_ContainerTransform;
                m_Pool.Add(go);
            }
		}
		return m_Pool[loopIdx];
    }

    /// <summary>
    /// Activation is what marks the object as used, so Get will not hand it out again until
    /// Release.
    /// </summary>
    public GameObject Instantiate(Vector3 _Position, Quaternion _Rotation)
    {
        GameObject go = Get();
        go.transform.position = _Position;
        go.transform.rotation = _Rotation;
        go.SetActive(true);
        return go;
    }

    public GameObject Instantiate()
	{
        return Instantiate ( Vector3.zero, Quaternion.identity);
    }

    public void Release(GameObject _go)
	{
		_go.SetActive (false);
        _go.transform.parent = m_ContainerTransform;
    }

    public void Release(List<GameObject> _Lgo)
    {
        for (int i = 0; i < _Lgo.Count; ++i)
        {
            _Lgo[i].SetActive(false);
            _Lgo[i].transform.parent = m_ContainerTransform;
        }
    }

    public void Delete()
    {
        foreach (var go in m_Pool)
        {
            GameObject.Destroy(go);
        }
        
        GameObject.Destroy(m_Container);

        m_Pool.Clear();
    }

    /// <summary>
    /// Applies action to every pooled object, active or not.
    /// </summary>
    public void ApplyOnPool( Action<GameObject> action )
    {
        foreach ( var go in m_Pool )
        {
            action( go );
        }
    }
}
