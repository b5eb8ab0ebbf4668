namespace Rewired.Integration.UnityUI
{
	// Summary:
	//     Defines the types of pointer events the Rewired Event System supports.
	public enum PointerEventType
	{
		// Summary:
		//     Mouse device pointer events.
		Mouse = 0,
		// Summary:
		//     Touch input device pointer events.
		Touch = 1,
	}
}
