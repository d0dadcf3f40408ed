/*
 * A SimplePopup subclass that adds only an empty constructor.
 */
namespace Obnedor
{
	public class SimpleMiniPopup : SimplePopup
	{
		public SimpleMiniPopup ()
		{
		}
	}
}
