/*
 * On Awake, gives each mesh material the render queue at the same index, stopping at the shorter
 * array.
 */
using UnityEngine;

[AddComponentMenu("Rendering/SetRenderQueue")]
public class NoteLongMask : MonoBehaviour
{
	[SerializeField]
	private int[] m_queues = new int[1] { 3000 };

	public void Awake()
	{
		Material[] materials = GetComponent<MeshRenderer>().materials;
		for (int i = 0; i < materials.Length && i < m_queues.Length; i++)
		{
			materials[i].renderQueue = m_queues[i];
		}
	}
}
