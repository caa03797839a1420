/*
 * Sends group-reservation mails according to the level's emergency list. StartEmergencyThread
 * starts one coroutine per emergency. Once mails a single time after its delay. Repeat mails every
 * interval, but skips a round while an untrashed mail for the same emergency exists. Each mail's
 * group size is written into the shared Emergency object, which the mail also references.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class Emergency
{
    /// <summary>
    /// aiClass indexes typeNames for the guest type shown in the mail. num is the base group size,
    /// secNum the first delay in seconds, and terNum the repeat interval. currentNum is the size
    /// most recently offered.
    /// </summary>
    public AI_guest.AIClass aiClass;
    public Level.EmergencyType emergencyType;
    public int currentNum;
    public int num;
    public int secNum;
    public int terNum;    
}

public class EmergencyControl : MonoBehaviour
{
    public string[] typeNames;

    public void StartEmergencyThread()
    {
        if (Global.currentLevel.emergencies.Count > 0)
        {
            for (int i = 0; i < Global.currentLevel.emergencies.Count; i++)
            {
                if (Global.currentLevel.emergencies[i].emergencyType == Level.EmergencyType.Once)
                {
                    StartCoroutine("Once", Global.currentLevel.emergencies[i]);
                }
                if (Global.currentLevel.emergencies[i].emergencyType == Level.EmergencyType.Repeat)
                {
                    StartCoroutine("Repeat", Global.currentLevel.emergencies[i]);
                }
            }
        }


    }

    public IEnumerator Once(Emergency _incoming)
    {
        yield return null;
        yield return new WaitForSeconds(_incoming.secNum);
        // Shifts the send time by up to 20 s either way.
        float r = Random.Range(-20f, 20f);
        yield return new WaitForSeconds(r);
        Mail m = new Mail();
        m.type = Mail.Type.Emergency;
        m.fromString = Global.currentLevel.lordName;
        m.titleString = "Group Reservation" +" ("+typeNames[(int)_incoming.aiClass]+")";
        m.emergency = _incoming;
        m.dateString = Global.date._exactDate.tipText;
        // The integer range gives -3 to 2, so num 10 offers between 7 and 12 guests. The clamp
        // keeps every offer between 3 and 40.
        int rand = Random.Range(-3, 3) + _incoming.num;
        rand = Mathf.Clamp(rand, 3, 40);
        // Writes into the shared Emergency object, so a later mail for the same emergency
        // overwrites the size an earlier one showed.
        m.emergency.currentNum = rand;
        m.mainString = "I would like to make a group reservation for " + m.emergency.currentNum + " "+ typeNames[(int)_incoming.aiClass];
        Global.mailController.AddMail(m);
    }

    public IEnumerator Repeat(Emergency _incoming)
    {
        yield return null;
        yield return new WaitForSeconds(_incoming.secNum);
        float r = Random.Range(-20f, 20f);
        yield return new WaitForSeconds(r);
        while (true)
        {
            
            // Both waits come before the first send, so the first repeat mail arrives after
            // roughly secNum plus terNum seconds.
            yield return new WaitForSeconds(_incoming.terNum);
            r = Random.Range(-20f, 20f);
            yield return new WaitForSeconds(r);

            // Deal with the redundancy.
            bool redundant = false;            
            foreach (Mail m in Global.mailController.mailList)
            {
                // Any untrashed mail pointing at this same Emergency blocks a new one, so at most
                // one mail per emergency is live at a time.
                if (m.haveBeenTrashed == false && m.emergency == _incoming)
                {
                    redundant = true;
                }
            }

            if (redundant==false)
            {
                Mail m = new Mail();
                m.type = Mail.Type.Emergency;
                m.fromString = Global.currentLevel.lordName;
                m.titleString = "Group Reservation" + " (" + typeNames[(int)_incoming.aiClass] + ")";
                m.emergency = _incoming;
                m.dateString = Global.date._exactDate.tipText;
                int rand = Random.Range(-3, 3) + _incoming.num;
                rand = Mathf.Clamp(rand, 3, 40);
                m.emergency.currentNum = rand;
                m.mainString = "I would like to make a group reservation for " + m.emergency.currentNum + " " + typeNames[(int)_incoming.aiClass];
                Global.mailController.AddMail(m);
            }            
            yield return null;
        }     
    }
}
