/*
 * Holds per-tire effect state: the last marks renderer and emitter, marks index, slip and particle
 * timing.
 */
using UnityEngine;

namespace EVP
{
    public class TireFxData
    {

        public TireMarksRenderer lastRenderer;
        public float marksDelta;
        public TireParticleEmitter lastEmitter;
        public int lastMarksIndex = -1;
        public float slipTime;
        public float lastParticleTime = -1;

    }
}
