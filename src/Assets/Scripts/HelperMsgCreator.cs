/*
 * On start, schedules helper messages with Invoke, which follows scaled time: Hey1 at 5 s and Hey2
 * at 6 s and 30 s. Each is appended to the normal helper queue.
 */
using UnityEngine;

public class HelperMsgCreator : MonoBehaviour{

	void Start(){
		Invoke("Hey1",5);
		Invoke("Hey2",6);
		Invoke("Hey2",30);
	}

	void Hey1(){
		Global.helper.AddMsg("Hey1",0);
	}
	void Hey2(){
		Global.helper.AddMsg("Hey2",0);
	}
	void Hey3(){
		Global.helper.AddMsg("Hey3",0);
	}
	void Hey4(){
		Global.helper.AddMsg("Hey4",0);
	}
	void Hey5(){
		Global.helper.AddMsg("Hey5",0);
	}
	void Hey6(){
		Global.helper.AddMsg("Hey6",0);
	}
	void Hey7(){
		Global.helper.AddMsg("Hey7",0);
	}
}
