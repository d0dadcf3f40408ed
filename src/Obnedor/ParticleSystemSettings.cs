/*
 * Applies a serialized render queue to this object's particle renderer when it starts.
 */
using UnityEngine;

namespace Obnedor
{
    /// <summary>
    /// パーティクルシステムの調整用コンポーネント
    /// </summary>
    [RequireComponent(typeof(ParticleSystem))]
    public sealed class ParticleSystemSettings : MonoBehaviour
    {
        [SerializeField]
        private int renderQueue;

        private void Start()
        {
            // Reading material gives this renderer its own material instance, so the change
            // affects only it.
            GetComponent<Renderer>().material.renderQueue = renderQueue;
        }
    }
}
