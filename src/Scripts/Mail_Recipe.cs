/*
 * Recipe mail panel with two layouts: newRoot shows one new recipe's name and icon, while impRoot
 * shows an improvement with several icons and level labels.
 */
using UnityEngine;
using UnityEngine.UI;

public class Mail_Recipe : MonoBehaviour
{
	public Text fromText;

	public Text dateText;

	public Text titleText;

	public Text contentText;

	[Header("[New Recipe] ================================================================================")]
	public GameObject newRoot;

	public Text nameText;

	public Image recipeIcon;

	[Header("[Improvement] ================================================================================")]
	public GameObject impRoot;

	public Text impNameText;

	public Image[] impRecipeIcon;

	public Text[] levelText;
}
