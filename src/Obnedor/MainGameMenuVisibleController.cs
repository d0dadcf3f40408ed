/*
 * Switches the menu between two layouts, each a frame height plus Y positions for the first
 * buttons, either tweened over duration or set at once.
 */
using UnityEngine;

namespace Obnedor
{
	public class MainGameMenuVisibleController : MonoBehaviour
	{
		[SerializeField] UISprite frameSprite;
		/// <summary>
		/// Needs at least four entries and at least as many as pos1 or pos2: button 0 shows only in
		/// the first layout and button 3 only in the second.
		/// </summary>
		[SerializeField] UIBase[] buttons = new UIBase[4];
		[SerializeField] int frameHeight1;
		[SerializeField] int frameHeight2;
		[SerializeField] float[] pos1 = new float[3];
		[SerializeField] float[] pos2 = new float[3];
		[SerializeField] float duration = 0.65f;
		
		public void Show(int type, bool animation = true)
		{
			// Any type other than 1 or 2 changes nothing.
			if (type == 1)
			{
				ShowFirst(animation);
			}
			else if (type == 2)
			{
				ShowSecond(animation);
			}
		}
		
		public void ShowFirst(bool animation = true)
		{
			if (animation)
			{
				// The frame height is tweened through FrameTween while each button moves only in
				// Y, keeping its current X and Z.
				GeneralTweener.Begin(frameSprite.gameObject, frameSprite.height, frameHeight1, duration, 0f, FrameTween);
				for (int i = 0; i < pos1.Length; i++)
				{
					Vector3 pos = buttons[i].lpos;
					pos.y = pos1[i];
					buttons[i].Move(pos, duration);
				}
				buttons[0].Fade(1.0f, duration);
				buttons[3].Fade(0.0f, duration);
			}
			else
			{
				frameSprite.height = frameHeight1;
				for (int i = 0; i < pos1.Length; i++)
				{
					buttons[i].ly = pos1[i];
				}
				buttons[0].alpha = 1.0f;
				buttons[3].alpha = 0.0f;
			}
		}
		
		public void ShowSecond(bool animation = true)
		{
			if (animation)
			{
				GeneralTweener.Begin(frameSprite.gameObject, frameSprite.height, frameHeight2, duration, 0f, FrameTween);
				for (int i = 0; i < pos2.Length; i++)
				{
					Vector3 pos = buttons[i].lpos;
					pos.y = pos2[i];
					buttons[i].Move(pos, duration);
				}
				buttons[0].Fade(0.0f, duration);
				buttons[3].Fade(1.0f, duration);
			}
			else
			{
				frameSprite.height = frameHeight2;
				for (int i = 0; i < pos2.Length; i++)
				{
					buttons[i].ly = pos2[i];
				}
				buttons[0].alpha = 0.0f;
				buttons[3].alpha = 1.0f;
			}
		}
		
		void FrameTween(float value)
		{
			// Tween values are truncated to whole pixels.
			frameSprite.height = (int)value;
		}
		
		[ContextMenu("First")]
		void Debug_ShowFirst()
		{
			ShowFirst(false);
		}
		
		[ContextMenu("Second")]
		void Debug_ShowSecond()
		{
			ShowSecond(false);
		}
	}
}
