/*
 * Gets or adds the single Clickable component on a GameObject and forwards OnClick calls to every
 * subscriber of its click event.
 */
using System;
using UnityEngine;

namespace LanvoRix
{
	public class Clickable : MonoBehaviour
	{
		public delegate void ClickAction(GameObject target);
		
		public event ClickAction OnClickEvent;
		
		public static Clickable Instance(GameObject target)
		{
			if (target == null)
			{
				string gameObjectName = string.Empty;

				try
				{
					gameObjectName = target.name;
				}
				catch (Exception)
				{
				}
				Debug.LogError(string.Format("Clickable.Instance called on null GameObject ({0}).", gameObjectName));
				// For a null target a throwaway GameObject is created so callers still receive a
				// usable component; the scheduler destroys it next frame.
				target = new GameObject();

				IXBERO.Core.SingletonMonobehaviour<IXBERO.Scheduling.Scheduler>.Instance.ExecuteNextFrame(target,
					() => {
						UnityEngine.Object.Destroy(target);
					}
				);
			}
				
			// Reusing an existing component keeps all subscribers of one object on a single event.
			Clickable button = target.GetComponent<Clickable>();
			if (button == null)
			{
				button = target.AddComponent<Clickable>();
			}
			
			return button;
		}

		public static Clickable Instance(UnityEngine.Component target)
		{
			return Instance(target.gameObject);
		}
		
		public void OnClick(GameObject target)
		{
			if (OnClickEvent != null)
			{
				OnClickEvent(target);
			}
		}
	}

}
