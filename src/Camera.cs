namespace IXVAVIO
{
	// Index of a camera of a camera system.
	public enum Camera : int
	{
		/// <summary>
		/// Only index 0 is defined. The int base lets the value cross to native code as a plain
		/// int.
		/// </summary>
		CAM_0 = 0
	}
}
