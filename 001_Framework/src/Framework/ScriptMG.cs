using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Single component kept on the shared "MG" object, which survives scene loads.
    /// </summary>
    public class ScriptMG<T> : Single<T, ScriptMGCreator<T>> where T : MonoBehaviour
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
