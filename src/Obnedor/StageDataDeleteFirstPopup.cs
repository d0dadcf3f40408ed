/*
 * A SimpleTwoButtonPopup subclass with only an empty constructor.
 */
namespace Obnedor
{
	public class StageDataDeleteFirstPopup :SimpleTwoButtonPopup
	{
		public StageDataDeleteFirstPopup ()
		{
		}
	}
}
