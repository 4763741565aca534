// Stand-in for the EasyTouch plug-in: only its joystick type, which the scripts name but never use.
using UnityEngine;

public class ETCJoystick : MonoBehaviour { }
