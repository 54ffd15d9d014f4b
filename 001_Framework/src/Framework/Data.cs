/*
 * Groups shared app state: a lock flag that starts true, a scale mode that starts as "A", and
 * three config containers created up front.
 */
namespace Framework
{
    class Data : Singleton<Data>
    {
        public bool LockMode = true;
        public string ScaleMode = "A";
        public AppConfig AppConfig = new AppConfig();
        public ItemConfigList ItemConfigList = new ItemConfigList();
        public AudioConfigList AudioConfigList = new AudioConfigList();
    }
}
