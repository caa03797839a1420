using UnityEngine;

//Camera image effect, pixelize is the size of one block in screen pixels
public class ICImageFX : MonoBehaviour{
	public int pixelize = 1;
}
