/*
 * Public hooks that slow global game time to 15 percent and restore normal speed.
 */
using UnityEngine;

namespace Obnedor
{
    public class BlackholeStageClearRay : MonoBehaviour
    {
        public void Slow()
        {
            Time.timeScale = 0.15f;
        }

        public void ResetTimeScale()
        {
            Time.timeScale = 1.0f;
        }
    }
}
