/*
 * Applies a list of Task entries, set up in the Inspector, in list order whenever
 * PerformAllActions is called. Each entry acts on the target its type selects. It can toggle a
 * GameObject or set its transform, start or stop particle emission, enable or disable a renderer
 * or animator, or send a message to this GameObject. Only the fields that match an entry's type
 * and action are read.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskScript : MonoBehaviour {

	//use to achieve sequential appearance

	public List<Task> actionList = new List<Task>();

	public void PerformAllActions()
	{
		Debug.Log("TASK: Performing all actions on " + this.gameObject.name, this.gameObject);
		// Entries run in order within one call, so a later entry sees the effect of an earlier
		// one, such as an enable followed by a reposition.
		for(int i=0; i<actionList.Count; i++)
		{
			if(actionList[i].type == Task.TargetType.Game_Object)
			{
				if(actionList[i].goAction== Task.GameObjectAction.Enable)
				{
					actionList[i].go.SetActive(true);
				}
				if(actionList[i].goAction== Task.GameObjectAction.Disable)
				{
					actionList[i].go.SetActive(false);
				}
				// Position, Euler rotation and scale are set in local space from goV3.
				if(actionList[i].goAction== Task.GameObjectAction.SetPosition)
				{
					actionList[i].go.transform.localPosition=actionList[i].goV3;
				}
				if(actionList[i].goAction== Task.GameObjectAction.SetRotation)
				{
					actionList[i].go.transform.localEulerAngles=actionList[i].goV3;
				}
				if(actionList[i].goAction== Task.GameObjectAction.SetScale)
				{
					actionList[i].go.transform.localScale=actionList[i].goV3;
				}
				// SetByTransform copies world position and rotation from goTransform but leaves
				// scale unchanged.
				if(actionList[i].goAction== Task.GameObjectAction.SetByTransform)
				{
					actionList[i].go.transform.position=actionList[i].goTransform.position;
					actionList[i].go.transform.rotation=actionList[i].goTransform.rotation;
				}
			}

			if(actionList[i].type == Task.TargetType.Particle_System)
			{
				if(actionList[i].psAction== Task.ParticleSystemAction.BeginEmission)
				{
					SyleTor.EnableEmission(actionList[i].ps, true);
				}
				if(actionList[i].psAction== Task.ParticleSystemAction.StopEmission)
				{
					SyleTor.EnableEmission(actionList[i].ps, false);

				}
			}

			if(actionList[i].type == Task.TargetType.Mesh_Renderer)
			{
				if(actionList[i].mrAction== Task.MeshRendererAction.Enable)
				{
					actionList[i].mr.enabled =true;
				}
				if(actionList[i].mrAction== Task.MeshRendererAction.Disable)
				{
					actionList[i].mr.enabled=false;
				}
			}

			if(actionList[i].type == Task.TargetType.Animator)
			{
				if(actionList[i].aAction== Task.AnimatorAction.Enable)
				{
					actionList[i].a.enabled=true;
				}
				if(actionList[i].aAction== Task.AnimatorAction.Disable)
				{
					actionList[i].a.enabled=false;
				}
			}

			// The method is looked up by name on this GameObject's components. DontRequireReceiver
			// means a missing method is ignored instead of raising an error.
			if(actionList[i].type== Task.TargetType.CallMethod)
			{
				this.SendMessage(actionList[i].methodName, SendMessageOptions.DontRequireReceiver);
			}
		}

	}

}

/// <summary>
/// Serializable so the action list can be edited in the Inspector.
/// </summary>
[System.Serializable]
public class Task
{
	public enum TargetType {Game_Object, Particle_System, Mesh_Renderer, Animator, CallMethod};
	public TargetType type;
	public GameObject go;
	public enum GameObjectAction {Enable, Disable, SetPosition, SetRotation, SetScale, SetByTransform};
	public GameObjectAction goAction;

	public Transform goTransform;
	public Vector3 goV3;
	public ParticleSystem ps;

	public enum ParticleSystemAction {BeginEmission, StopEmission};
	public ParticleSystemAction psAction;

	public MeshRenderer mr;


	public enum MeshRendererAction {Enable, Disable};
	public MeshRendererAction mrAction;

	public Animator a;
	

	public enum AnimatorAction {Enable, Disable};
	public AnimatorAction aAction;

	public string methodName;
}
