// Stand-in for the Magic Arsenal effects (MagicArsenal): the static beam, which draws nothing.
using UnityEngine;

namespace MagicArsenal
{
	public class MagicBeamStatic : MonoBehaviour
	{
		public void SpawnBeam(float a, float b, float c) { }
		public void UpdateLaser(float a, float b, float c) { }
		public void LeaveLaser(float a, float b, float c, float d) { }
		public void RemoveBeam() { }
	}
}
