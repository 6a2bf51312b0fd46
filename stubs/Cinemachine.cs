// Stand-in for the Cinemachine components the game names: their fields and calls only; there is
// no camera rig and nothing is rendered.
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineVirtualCamera : MonoBehaviour { }

    public class CinemachineConfiner2D : MonoBehaviour
    {
        public Collider2D m_BoundingShape2D;
        /// <summary>Host: how many times InvalidateCache was called.</summary>
        public int cacheInvalidations;
        public void InvalidateCache() => cacheInvalidations++;
    }

    public class CinemachineCameraOffset : MonoBehaviour
    {
        public Vector3 m_Offset;
    }

    public class CinemachineRecomposer : MonoBehaviour
    {
        public float m_ZoomScale = 1f;
    }

    public class CinemachineImpulseSource : MonoBehaviour
    {
        /// <summary>Host: how many impulses were generated.</summary>
        public int impulses;
        public void GenerateImpulse() => impulses++;
    }
}
