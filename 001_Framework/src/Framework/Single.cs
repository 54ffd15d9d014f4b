/*
 * Lazy static singleton: Ins builds the instance through a new TCreator on first access, and again
 * after Dispose resets it to default. Create replaces any current instance.
 */
namespace Framework
{
    public class Single<T, TCreator> where TCreator : ICreator<T>, new()
    {
        public static T Ins
        {
            get
            {
                if (null == s_Instance)
                {
                    Create();
                }
                return s_Instance;
            }
        }

        protected static T s_Instance;

        public static void Create()
        {

            s_Instance = new TCreator().Create();
        }

        public static void Dispose()
        {
            s_Instance = default(T);
        }
        protected Single() { }
    }
}
