// Stand-in for Unity's Grid component (the scene's layout grid); the game only looks it up.
namespace UnityEngine
{
    public class Grid : Behaviour { }
}
