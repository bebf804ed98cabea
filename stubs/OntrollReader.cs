// Stand-in for the reader of the game's hardware controller (OntrollReader, global namespace): a device this machine
// does not have, so Init never finds one and InputCtrl reads the keyboard instead.
using UnityEngine;

public class OntrollReader : MonoBehaviour
{
	public bool foundDevice;

	// The status line shown on the ready screen.
	public string Init() => "Ontroller not found. Keyboard is used.";

	// Without a device the buttons stay released and the lever at rest.
	public void ReadFromDevice() { }
	public float GetLever() => 0f;
	public bool GetButtonDown(int id) => false;
	public bool GetButtonUp(int id) => false;
	public void DisposeDevice() { }
}
