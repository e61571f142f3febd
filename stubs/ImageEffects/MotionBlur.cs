// Stand-in for the image effects package's motion blur: there is no renderer here, so it is only a
// component to enable or disable.
using UnityEngine;

public class MotionBlur : MonoBehaviour { }
