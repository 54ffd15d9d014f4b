/*
 * Singleton component created on its own GameObject, which is parented under the "MG" object.
 * Dispose destroys only the component.
 */
using UnityEngine;

namespace Framework
{
    public class ScriptSubMG<T> : Single<T, ScriptSubMGCreator<T>> where T : MonoBehaviour
    {
        /// <summary>
        /// Destroys the instance component.
        /// </summary>
        public static void Dispose()
        {
            Object.Destroy(s_Instance);
        }
    }
}
