// Stand-in for the reader of the game's hardware controller (OntrollReader, global namespace): a device this machine
// does not have, so Init never finds one and InputCtrl reads the keyboard instead.
using UnityEngine;

/// <summary>
/// Reads the dedicated controller: twelve buttons (KANGEKI.ONTROLLER_* ids) and a lever.
/// </summary>
public class OntrollReader : MonoBehaviour
{
	private const int BUTTON_COUNT = 12;

	public bool foundDevice = false;

	private bool[] buttons = new bool[BUTTON_COUNT];

	private bool[] previousButtons = new bool[BUTTON_COUNT];

	private float lever = 0f;

	/// <summary>
	/// Looks for the controller and returns the status line shown on the ready screen.
	/// </summary>
	public string Init()
	{
		foundDevice = false;
		lever = 0f;
		for (int i = 0; i < BUTTON_COUNT; i++)
		{
			buttons[i] = false;
			previousButtons[i] = false;
		}
		return "Ontroller not found. Keyboard is used.";
	}

	/// <summary>
	/// Keeps last frame's buttons so that the edges of this frame can be told; without a device
	/// the buttons stay released and the lever stays where it was.
	/// </summary>
	public void ReadFromDevice()
	{
		for (int i = 0; i < BUTTON_COUNT; i++)
		{
			previousButtons[i] = buttons[i];
		}
	}

	public float GetLever()
	{
		return lever;
	}

	public bool GetButtonDown(int id)
	{
		return buttons[id] && !previousButtons[id];
	}

	public bool GetButtonUp(int id)
	{
		return !buttons[id] && previousButtons[id];
	}

	public void DisposeDevice()
	{
		foundDevice = false;
	}
}
