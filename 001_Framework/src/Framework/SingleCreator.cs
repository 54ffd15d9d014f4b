/*
 * Creation strategies for Single. NewCreator calls new T(). ScriptCreator fetches a GameObject by
 * name through SingleGO and reuses or adds the T component. The MG variant uses the "MG" object
 * and keeps it across scene loads. The SubMG variant parents the object under "MG".
 */
using System;
using UnityEngine;

namespace Framework
{
    public class NewCreator<T> : ICreator<T> where T : new()
    {
        /// <inheritdoc />
		public virtual T Create(string _Name="")
        {
            return new T();
        }
    }

	public class ScriptCreator<T> : ICreator<T> where T : MonoBehaviour
    {
        /// <inheritdoc />
		public virtual T Create(string _Name="")
        {
            // An empty name falls back to the type name, so each script type gets its own
            // GameObject by default.
            if ("" == _Name)
                _Name = typeof(T).Name;

            GameObject go = Single<SingleGO, NewCreator<SingleGO>>.Ins.Get(_Name);
            T t = go.GetComponent<T>();
            if (null == t)
            {
                t = go.AddComponent<T>();
            }
            return t;
        }
    }

	public class ScriptMGCreator<T> : ScriptCreator<T> where T : MonoBehaviour
    {
        /// <inheritdoc />
		public override T Create(string _Name ="")
        {
            // The passed name is overwritten, so every MG script shares one GameObject.
            _Name = "MG";
            T t = base.Create(_Name);
            GameObject.DontDestroyOnLoad(t.gameObject);
            return t;
        }
    }
    public class ScriptSubMGCreator<T> : ScriptCreator<T> where T : MonoBehaviour
    {
        /// <inheritdoc />
		public override T Create(string _Name="")
        {
            T t = base.Create(_Name);
            GameObject go_m = Single<SingleGO, NewCreator<SingleGO>>.Ins.Get("MG");
            // Reparenting under MG makes this object travel with MG, which is kept across scene
            // loads.
            t.transform.parent = go_m.transform;
            return t;
        }
    }
}
