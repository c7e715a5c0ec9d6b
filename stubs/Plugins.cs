// Stand-in for Unity's UI slider and for Cinemachine (not their code): plain state that the
// scripts set and the host reads back.
using System;

namespace UnityEngine.UI
{
    public class Slider : MonoBehaviour
    {
        public float value;
    }
}

namespace Cinemachine
{
    [Serializable]
    public class CinemachineImpulseDefinition
    {
        public float m_AmplitudeGain = 1;
    }

    public class CinemachineImpulseSource : UnityEngine.MonoBehaviour
    {
        public CinemachineImpulseDefinition m_ImpulseDefinition = new();
        /// <summary>Host side: how many impulses were made, and the last one's amplitude.</summary>
        public int impulses;
        public float lastAmplitude;

        public void GenerateImpulse()
        {
            impulses++;
            lastAmplitude = m_ImpulseDefinition.m_AmplitudeGain;
        }
    }

    public class CinemachineVirtualCamera : UnityEngine.MonoBehaviour
    {
        public int Priority = 10;
    }
}
