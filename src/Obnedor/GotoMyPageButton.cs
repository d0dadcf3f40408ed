/*
 * Button that adds nothing to SimpleButton's behavior.
 */
using UnityEngine;

namespace Obnedor
{
public class GotoMyPageButton : SimpleButton {
}
}
