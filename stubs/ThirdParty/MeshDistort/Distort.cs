// Stand-in for the MeshDistort asset (MeshDistort.Distort and AnimatedDistort): holds the distortion layers and their forces; no mesh is deformed.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace MeshDistort
{
    [Serializable]
    public class DistortLayer
    {
        public float force;
    }

    public class Distort : MonoBehaviour
    {
        public List<DistortLayer> distort = new List<DistortLayer>();
    }

    public class AnimatedDistort : MonoBehaviour { }
}
