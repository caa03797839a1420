/*
 * Keeps references to a DynamicProps and a renderer; its visibility callbacks have empty bodies.
 */
using UnityEngine;

public class DynamicDetector : MonoBehaviour
{
    public DynamicProps dp;
    public Renderer r;

    private void OnBecameVisible()
    {
    }

    private void OnBecameInvisible()
    {
    }
}
