/*
 * Help popup for the Blackhole time attack that adds nothing to SimplePopup.
 */
using UnityEngine;

namespace Obnedor
{
	public class BlackholeTimeAttackHelpPopup : SimplePopup
	{
		
	}
}
