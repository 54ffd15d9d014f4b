using UnityEngine;

namespace Framework
{
    /// <summary>
    /// Single component found or added on a GameObject named after T.
    /// </summary>
    public class Script<T> : Single<T, ScriptCreator<T>> where T : MonoBehaviour
    {
        /// <summary>
        /// Destroys the GameObject that holds the instance.
        /// </summary>
        public static void Dispose()
        {
            Object.Destroy(s_Instance.gameObject);
        }
    }
}
