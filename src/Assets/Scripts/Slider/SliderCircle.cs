/*
 * Example with 5 circles: SetSlider(3) shows circles 0 to 2, hides 3 and 4, and hides every dot;
 * dot needs at least as many entries as circle.
 */
using UnityEngine;

public class SliderCircle : MonoBehaviour
{
    public GameObject[] circle;
    public GameObject[] dot;

    public void SetSlider(int _incoming)
    {
        for (int i = 0; i < circle.Length; i++)
        {
            if (i < _incoming)
            {
                circle[i].SetActive(true);
            }
            else
            {
                circle[i].SetActive(false);
            }
            dot[i].SetActive(false);
        }
    }
}
