/*
 * Holds one public integer, recipeRef.
 */
using UnityEngine;
using UnityEngine.UI;


public class Recipe : MonoBehaviour
{
    public int recipeRef;

}
