// Stand-in for Decalicious' decal component (ThreeEyedGames.Decal): holds its material, fade and limit; nothing is drawn.
using UnityEngine;

namespace ThreeEyedGames
{
    public class Decal : MonoBehaviour
    {
        public Material Material;
        public float Fade = 1f;
        public GameObject LimitTo;
    }
}
