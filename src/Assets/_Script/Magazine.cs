/*
 * Issues magazine volumes to the player as mail. RandomMagazine waits 10 to 20 seconds, then
 * visits each magazine slot in turn with a 5 to 15 second pause after each. It auto-subscribes any
 * slot whose last volume is 0, and for each subscribed slot it advances the volume and mails it.
 * IssueMagazine builds the Mail from that volume's content and image, or ends the subscription
 * once the content runs out. Unsubscribe also mails the magazine's unsubscribe text as a letter.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MagazineController : MonoBehaviour
{
    public MagazineDataClass m;

    public bool[] subscribed;
    public int[] lastVol;

    private void Awake()
    {
        Global.magazineController = this;
    }

    void LoadGameStart()
    {
        // Copies saved volumes and subscriptions into the existing arrays, so lastVol and
        // subscribed must be at least as long as the saved lastMag.
        for (int i = 0; i < Global.currentSaveData.lastMag.Length; i++)
        {
            lastVol[i] = Global.currentSaveData.lastMag[i];
            subscribed[i] = Global.currentSaveData.subscriptions[i];

        }
    }

    public void CheckForMagazine()
    {
        StartCoroutine("RandomMagazine");
    }

    public void SubscribeToMagazine(int _refNum)
    {
        subscribed[_refNum] = true;
    }

    public IEnumerator RandomMagazine()
    {
        float rand = Random.Range(10f, 20f);
        yield return new WaitForSeconds(rand);

        for (int i = 0; i < subscribed.Length; i++)
        {
            if (lastVol[i] == 0)
            {
                subscribed[i] = true;
            }

            if (subscribed[i])
            {
                lastVol[i]++;
                IssueMagazine(i, lastVol[i], false);
            }

            rand = Random.Range(5f, 15f);
            yield return new WaitForSeconds(rand);
        }
    }

    public void IssueMagazine(int i, int _vol, bool _haveRead)
    {
        if (m.mags[i].magContent.Count > _vol)
        {
            Mail mn = new Mail();
            mn.type = Mail.Type.Magazine;
            // Title plus magAddVol is used as a format string, with the volume as argument {0}.
            // For example, "Tavern Weekly" with " Vol.{0}" and volume 3 gives "Tavern Weekly
            // Vol.3".
            mn.titleString = string.Format(m.mags[i].magTitle + m.mags[i].magAddVol, _vol.ToString());
            mn.dateString = Global.date._exactDate.tipText;
            mn.fromString = m.mags[i].magEditor;
            mn.mainString = m.mags[i].magContent[_vol];
            mn.magazine = i;
            mn.magVol = _vol;
            mn.haveRead = _haveRead;
            mn.img = m.mags[i].magImg[_vol];
            Global.mailController.AddMail(mn);
        }
        else if (m.mags[i].magContent.Count <= _vol)
        {
            subscribed[i] = false;
        }
    }

    public void Unsubscribe(int _refNum)
    {
        subscribed[_refNum] = false;
        SendUnsubsribeLetter(m.mags[_refNum]);
    }

    void SendUnsubsribeLetter(Magazine _incoming)
    {
        Mail mn = new Mail();
        mn.type = Mail.Type.Letter;
        mn.titleString = _incoming.magTitle;
        mn.dateString = Global.date._exactDate.tipText;
        mn.fromString = _incoming.magEditor;
        mn.mainString = _incoming.unsubscribeText;
        Global.mailController.AddMail(mn);
    }
}

[System.Serializable]
public class Magazine
{
    public string magTitle;
    public string magAddVol;
    public string magEditor;
    public int subCount;
    public int subInterval;
    public List<Sprite> magImg = new List<Sprite>();
    [Multiline]
    public string unsubscribeText;
    [Multiline]
    public List<string> magContent = new List<string>();
}
