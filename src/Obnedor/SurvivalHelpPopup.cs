/*
 * A survival help popup that adds nothing to SimplePopup.
 */
using UnityEngine;

namespace Obnedor
{
	public class SurvivalHelpPopup : SimplePopup
	{
		
	}
}
