// Stand-in for Unity's asset types: Sprite (art is a blank placeholder here).
namespace UnityEngine
{
    public class Sprite : Object { }
}
