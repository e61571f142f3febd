// Stand-ins for the vehicle physics package's sound and tire effects (namespace EVP): no sound or
// particles here, so they hold no state.
using UnityEngine;

namespace EVP
{
    public class VehicleAudio : MonoBehaviour { }

    public class TireMarksRenderer : MonoBehaviour { }

    public class TireParticleEmitter : MonoBehaviour { }
}
