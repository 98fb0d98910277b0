/*
 * Lazily finds an active object of type T and caches it, searching again if it is destroyed.
 */
using System;
using LanvoRix;
using UnityEngine;


public class MagicalReference <T> where T : UnityEngine.Object
{
	private T _ref;

	public T reference
	{
		get
		{
			if (_ref == null)
			{
				_ref = GameObject.FindObjectOfType<T>();
			}
			
			return _ref;
		}
	}
}
