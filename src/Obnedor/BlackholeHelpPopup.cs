/*
 * Help popup that adds nothing to SimplePopup's behavior.
 */
using UnityEngine;

namespace Obnedor
{
public class BlackholeHelpPopup : SimplePopup
{
}
}
