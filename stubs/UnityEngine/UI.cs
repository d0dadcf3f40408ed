// Stand-in for the bits of Unity's own UI (UnityEngine.UI, .Events, .EventSystems) that the game
// names: a text component, the UnityAction delegate, and the event-system namespace.
namespace UnityEngine.UI
{
	public class Text : MonoBehaviour
	{
		public string text = "";
	}
}

namespace UnityEngine.Events
{
	public delegate void UnityAction();
}

namespace UnityEngine.EventSystems
{
	// Only imported by the game, never used: this keeps the namespace in the assembly.
	class EventSystemsNamespace { }
}
