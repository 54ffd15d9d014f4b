/*
 * Caches GameObjects by name, reusing an existing scene object of that name or creating a new one
 * on first request.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class SingleGO : Singleton<SingleGO>
    {
        protected Dictionary<string, GameObject> m_Objs = new Dictionary<string, GameObject>();

        public GameObject Get(string _Name)
        {
            GameObject go = null;
            // GameObject's null comparison treats destroyed objects as null, so a destroyed cached
            // entry is looked up again and replaced.
            if (m_Objs.TryGetValue(_Name, out go) && null != go)
            {
                return go;
            }
            go = GameObject.Find(_Name);
            if (null == go)
            {
                go = new GameObject(_Name);
            }
            m_Objs[_Name] = go;
            return go;
        }

        public void Clean()
        {
            // Keys are copied first because removing entries while enumerating the dictionary
            // would throw. Clean drops only the entries whose objects were destroyed.
            string[] keys = new string[m_Objs.Keys.Count];
            m_Objs.Keys.CopyTo(keys, 0);
            for (int i = keys.Length - 1; i >= 0; --i)
            {
                if (null == m_Objs[keys[i]])
                    m_Objs.Remove(keys[i]);
            }
        }
    }
}
