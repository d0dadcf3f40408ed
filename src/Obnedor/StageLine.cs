/*
 * Draws a line between two stage transforms. On its first Update it moves to From, rotates toward
 * To and stretches along x so the back sprite's width spans the distance between them. The front
 * sprite is the lit line: EnableLight and DisableLight show or hide it, InitAnim collapses it to
 * zero width and PlayLightAnim enables its TweenScale to grow it.
 */
using System;
using UnityEngine;
using Debugger = UnityEngine.Debug;

namespace Obnedor
{
	public class StageLine : MonoBehaviour
	{
		[SerializeField]
		private UISprite frontLine;

		[SerializeField]
		private UISprite backLine;

		public Transform From
		{
			get;
			set;
		}

		public Transform To
		{
			get;
			set;
		}

		private bool isFinishInit = false;

		/// <summary>
		/// Setting this replaces the front TweenScale's finish callbacks; a null action is allowed
		/// and does nothing.
		/// </summary>
		public Action OnFinishAnimation
		{
			set
			{
				var scale = frontLine.GetComponent<TweenScale>();
				scale.SetOnFinished(new EventDelegate.Callback(() =>
				{
					if(value != null)
						value();
				}));
			}
		}

		private void Update()
		{
			// Init is deferred to the first Update so From and To can be assigned after the line
			// is created.
			if(!isFinishInit)
			{
				Init();
				isFinishInit = true;
			}
		}

		private void Init()
		{
			this.transform.localPosition = From.localPosition;
			
			var direction = To.localPosition - From.localPosition;
			var angle = Vector3.Angle(direction, Vector3.right);
			var normal = Vector3.Cross(direction.normalized, Vector3.right);
			
			// Vector3.Angle is unsigned, so the sign of the cross product's z picks the axis.
			// Example: direction (0,1,0) gives a cross of (0,0,-1), so it turns 90 degrees about
			// forward.
			if (normal.z >= 0)
			{
				transform.localRotation = Quaternion.AngleAxis(angle, Vector3.back);
			}
			else
			{
				transform.localRotation = Quaternion.AngleAxis(angle, Vector3.forward);
			}

			direction.z = 0;
			
			var scale = transform.localScale;
			// Example: a distance of 200 with a back sprite width of 100 gives an x scale of 2.
			scale.x = direction.magnitude / (float)backLine.width;
			transform.localScale = scale;
		}

		public void EnableLight()
		{
			frontLine.gameObject.SetActive(true);
		}

		public void DisableLight()
		{
			frontLine.gameObject.SetActive(false);
		}

		public void InitAnim()
		{
			var scale = frontLine.transform.localScale;
			scale.x = 0;
			frontLine.transform.localScale = scale;
		}

		public void PlayLightAnim()
		{
			var scale = frontLine.GetComponent<TweenScale>();
			scale.enabled = true;
		}
	}
}
