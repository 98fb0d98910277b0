/*
 * Wraps a bare JSON array as the "array" field of an object so JsonUtility, which needs a
 * top-level object, can read it into T[].
 */
using UnityEngine;

namespace IXBERO.Promo {
	public class JsonHelper
	{

		public static T[] getJsonArray<T> (string json)
		{
			string newJson = "{ \"array\": " + json + "}";
			Wrapper<T> wrapper = JsonUtility.FromJson<Wrapper<T>> (newJson);
			return wrapper.array;
		}

		[System.Serializable]
		private class Wrapper <T>
		{
			public T[] array;
		}
	}

}
