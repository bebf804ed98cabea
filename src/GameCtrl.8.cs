using UnityEngine;

public partial class GameCtrl : MonoBehaviour
{
}
