/*
 * After a random delay, checks whether any icDir entry exists as a directory, or any icFil entry
 * as a file, relative to the folder above Application.dataPath. If one does, it starts ThreadFX.
 * ThreadFX enables ifx and raises pixelize by one each second from 1 to 59, then holds it at 60
 * and keeps re-enabling ifx every second.
 */
using System.Collections;
using System.Collections.Generic; 
using UnityEngine;
using System.IO;

public class ICManager : MonoBehaviour{
	public ICImageFX ifx;
	public List<string> icDir = new List<string>();
	public List<string> icFil = new List<string>();

	public void BeginICManage(bool _isNewGame){
		StartCoroutine(Thread(_isNewGame));
	}

	public IEnumerator Thread(bool _isNewGame){
		yield return null;
		// The delay is 10-80 s, or 200-400 s for a new game, in scaled time.
		float rand = UnityEngine.Random.Range(10f,80f);
		if(_isNewGame)
			rand = UnityEngine.Random.Range(200f,400f);
		yield return new WaitForSeconds(rand);
		bool ic = true;
		
		for(int i = 0; i < icDir.Count; i ++){
			// Checks one path per frame; file checks run only when no directory matched.
			if(Directory.Exists(Application.dataPath +"/../" + icDir[i])){
				ic = false;
			}
			yield return null;
		}

		if(ic == true){
			for(int i = 0; i < icFil.Count; i ++){
				if(File.Exists(Application.dataPath +"/../" + icFil[i])){
					ic = false;
				}
				yield return null;
			}
		}

		if(ic == false){
			StartCoroutine("ThreadFX");
		}
	}

	public IEnumerator ThreadFX(){
		yield return null;
		for(int i = 1; i < 60; i ++){
			ifx.pixelize = i;
			if(ifx.enabled == false)
				ifx.enabled = true;
			yield return new WaitForSeconds(1);
			
		}
		while(true){
			ifx.pixelize = 60;
			if(ifx.enabled == false)
				ifx.enabled = true;
			yield return new WaitForSeconds(1);
		}
	}
}
