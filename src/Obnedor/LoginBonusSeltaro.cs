/*
 * A single login bonus card. It shows its bonus item, and on click plays a select animation and
 * effect while disabling every card's collider so no second card can be picked. When that
 * animation finishes, it removes itself from the LoginBonusArray and notifies it.
 */
using UnityEngine;

namespace Obnedor
{
	public class LoginBonusSeltaro : MonoBehaviour
	{
		[SerializeField]
		GameObject back;
		
		[SerializeField]
		LoginBonusItemView itemView;

		public void UpdateView(MainLoginBonus.Data loginBonusData)
		{
			itemView.UpdateView(loginBonusData);
		}

		public void SetEnable(bool isEnabled)
		{
			back.GetComponent<Collider>().enabled = isEnabled;
		}

		public void FinishSelectSeltaroAnimation()
		{
			var array = NGUITools.FindInParents<LoginBonusArray>(gameObject);
			// The card is removed before notifying. Destroy takes effect at the end of the frame,
			// so this object is still usable here.
			array.DeleteSeltaro(this);
			array.FinishSelectSeltaroAnimation();
		}

		void OnClick()
		{
			GetComponent<Animation>().Play("LoginBonusSelectSeltaro");
			PlayEffect();

			var array = NGUITools.FindInParents<LoginBonusArray>(gameObject);
			array.SetEnable(false);
		}

		public void PlayEffect()
		{
			var effect = ShanghaiTools.CreateFromResourcePrefabInParent("Prefabs/Effect/Effect03", gameObject);
			var os = effect.GetComponent<SpriteAnimationOnComplete>();
			// The spawned effect destroys itself once its sprite animation completes.
			os.onComplete = (sa) =>
			{
				Destroy(os.gameObject);
			};
		}
	}
}
