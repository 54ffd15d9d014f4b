namespace Framework
{
    public class UpdateMG : Singleton<UpdateMG>
    {
        public delegate void OnUpdate();
        System.Collections.Generic.List<OnUpdate> m_Lists = new System.Collections.Generic.List<OnUpdate>();

        public void Add(OnUpdate _Func)
        {
            // Duplicates are ignored, so a callback runs at most once per Update.
            if (this.m_Lists.IndexOf(_Func) >= 0)
                return;

            m_Lists.Add(_Func);
        }

        public void Del(OnUpdate _Func)
        {
            // Removing a callback that was never added does nothing. The entry is set to null and
            // Update drops it, so a removal during Update shifts no index.
            int index = this.m_Lists.IndexOf(_Func);
            if (index >= 0)
            {
                m_Lists[index] = null;
            }
        }

        public void Update()
        {
            // Runs newest-first; walking backward lets null entries be removed in the same pass
            // without skipping the rest.
            for (int i = m_Lists.Count - 1; i >= 0; i--)
            {
                if (null != m_Lists[i])
                {
                    m_Lists[i]();
                }
                else
                {
                    m_Lists.RemoveAt(i);
                }

            }
        }
    }

}
