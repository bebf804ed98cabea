/*
 * Internal enum naming the left, right and middle mouse buttons as 0, 1 and 2.
 */
using UnityEngine;

namespace UnityChan
{
	internal enum MouseButton
	{
		MBD_LEFT,	
		MBD_RIGHT,
		MBD_MIDDLE
	}
}
