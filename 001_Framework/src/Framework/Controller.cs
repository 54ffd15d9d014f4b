/*
 * Holds an item config controller and an audio config controller, both created with the instance.
 */
namespace Framework
{
    class Controller : Singleton<Controller>
    {
        public ItemConfigCtl ItemConfigCtl = new ItemConfigCtl();
        public AudioConfigCtl AudioConfigCtl = new AudioConfigCtl();
    }
}
