/*
 * Builds the pool of candidates offered on the staff panel. At edit time, context-menu tools turn
 * text files into ProStaff components on four role roots, each with a line of description, a name
 * taken from gNames and curve-sampled ability and potential; Awake gathers those components per
 * role. At run time DraftCo fills the staff panel's four lists from these pools and overwrites
 * each drafted candidate's wage, potential and perks for the current level, spreading the steps
 * over frames. Role indices are 0 maiden, 1 bartender, 2 handyman and 3 receptionist.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.IO;

public class ProspectiveStaff : MonoBehaviour {

    public Transform maidenRoot;
    public Transform bartenderRoot;
    public Transform handymanRoot;
    public Transform receptionistRoot;

    public ProStaff[] pro_maiden;
    public ProStaff[] pro_bartender;
    public ProStaff[] pro_handyman;
    public ProStaff[] pro_receptionist;

    /// <summary>
    /// Sampled at a uniform value in -50 to 50 to give the random offset added to every drafted
    /// wage.
    /// </summary>
    public AnimationCurve wageDistribution;
    public AnimationCurve abilityCurve;
    public AnimationCurve potentialCurve;

    /// <summary>
    /// Name pool filled by WorkNames and consumed by the manifest tools, which remove each name
    /// they use.
    /// </summary>
    public List<string> gNames = new List<string>();

    void Awake() {
        Global.prospectiveStaff = this;
        // GetComponents takes the ProStaff components on the root object itself, which is where
        // the manifest tools add them.
        pro_maiden = maidenRoot.GetComponents<ProStaff>();
        pro_bartender = bartenderRoot.GetComponents<ProStaff>();
        pro_handyman = handymanRoot.GetComponents<ProStaff>();
        pro_receptionist = receptionistRoot.GetComponents<ProStaff>();
    }

    public void Draft() {
        StartCoroutine("DraftCo");
    }

    public IEnumerator DraftCo() {
        DraftStaff(Global.currentLevel.maidenRarityMin, Global.currentLevel.maidenRarityMax, Global.staffPanel.maiden, pro_maiden);
        // Each role is drafted on its own frame.
        yield return null;
        DraftStaff(Global.currentLevel.bartenderRarityMin, Global.currentLevel.bartenderRarityMax, Global.staffPanel.bartender, pro_bartender);
        yield return null;
        DraftStaff(Global.currentLevel.handymanRarityMin, Global.currentLevel.handymanRarityMax, Global.staffPanel.handyman, pro_handyman);
        yield return null;
        DraftStaff(Global.currentLevel.clerkRarityMin, Global.currentLevel.clerkRarityMax, Global.staffPanel.receptionist, pro_receptionist);
        yield return null;

        foreach (ProStaff ps in Global.staffPanel.maiden) {
            // Wage is the role curve at the candidate's ability plus a random offset, clamped
            // between the curve's value at ability 0 and 500; a curve value of 120 with an offset
            // of -10 gives 110.
            ps.staffWage = (int)Global.levelHappiness.data.maidenCurve.Evaluate(ps.staffAbility);
            ps.staffWage += (int)wageDistribution.Evaluate(Random.Range(-50f, 50f));
            ps.staffWage = Mathf.Clamp(ps.staffWage, (int)Global.levelHappiness.data.maidenCurve.Evaluate(0),500);
        }
        foreach (ProStaff ps in Global.staffPanel.bartender) {
            ps.staffWage = (int)Global.levelHappiness.data.bartenderCurve.Evaluate(ps.staffAbility);
            ps.staffWage += (int)wageDistribution.Evaluate(Random.Range(-50f, 50f));
            ps.staffWage = Mathf.Clamp(ps.staffWage, (int)Global.levelHappiness.data.bartenderCurve.Evaluate(0), 500);
        }
        foreach (ProStaff ps in Global.staffPanel.handyman) {
            ps.staffWage = (int)Global.levelHappiness.data.handymanCurve.Evaluate(ps.staffAbility);
            ps.staffWage += (int)wageDistribution.Evaluate(Random.Range(-50f, 50f));
            ps.staffWage = Mathf.Clamp(ps.staffWage, (int)Global.levelHappiness.data.handymanCurve.Evaluate(0), 500);
        }
        foreach (ProStaff ps in Global.staffPanel.receptionist) {
            ps.staffWage = (int)Global.levelHappiness.data.receptionistCurve.Evaluate(ps.staffAbility);
            ps.staffWage += (int)wageDistribution.Evaluate(Random.Range(-50f, 50f));
            ps.staffWage = Mathf.Clamp(ps.staffWage, (int)Global.levelHappiness.data.receptionistCurve.Evaluate(0), 500);
        }
        yield return null;

        // The potential rolled here replaces the value set at edit time.
        foreach (ProStaff ps in Global.staffPanel.maiden) {
            ps.staffPotential = CreateStaffPotential(0);
        }
        foreach (ProStaff ps in Global.staffPanel.bartender) {
            ps.staffPotential = CreateStaffPotential(1);
        }
        foreach (ProStaff ps in Global.staffPanel.handyman) {
            ps.staffPotential = CreateStaffPotential(2);
        }
        foreach (ProStaff ps in Global.staffPanel.receptionist) {
            ps.staffPotential = CreateStaffPotential(3);
        }
        yield return null;
        foreach (ProStaff ps in Global.staffPanel.maiden) {
            // refNum selects the maiden column of each perk's availability table; bartender,
            // handyman and receptionist use 1, 2 and 3 below.
            int refNum = 0;
            for (int i = 0; i < Global.currentLevel.availablePerks.Count; i++) {
                if (Global.staff.staffPerkData.perks[Global.currentLevel.availablePerks[i].perk].availability[refNum]) {
                    float rnd = Random.Range(0f, 100f);
                    // Each available perk gets its own percentage roll against FreshHireProb, so a
                    // candidate can gain several perks or none.
                    if (rnd <= Global.currentLevel.availablePerks[i].FreshHireProb) {
                        ps.perks[Global.currentLevel.availablePerks[i].perk] = true;
                    }
                }
            }
        }
        yield return null;
        foreach (ProStaff ps in Global.staffPanel.bartender) {
            int refNum = 1;
            for (int i = 0; i < Global.currentLevel.availablePerks.Count; i++) {
                if (Global.staff.staffPerkData.perks[Global.currentLevel.availablePerks[i].perk].availability[refNum]) {
                    float rnd = Random.Range(0f, 100f);
                    if (rnd <= Global.currentLevel.availablePerks[i].FreshHireProb) {
                        ps.perks[Global.currentLevel.availablePerks[i].perk] = true;
                    }
                }
            }
        }
        yield return null;
        foreach (ProStaff ps in Global.staffPanel.handyman) {
            int refNum = 2;
            for (int i = 0; i < Global.currentLevel.availablePerks.Count; i++) {
                if (Global.staff.staffPerkData.perks[Global.currentLevel.availablePerks[i].perk].availability[refNum]) {
                    float rnd = Random.Range(0f, 100f);
                    if (rnd <= Global.currentLevel.availablePerks[i].FreshHireProb) {
                        ps.perks[Global.currentLevel.availablePerks[i].perk] = true;
                    }
                }
            }
        }
        yield return null;
        foreach (ProStaff ps in Global.staffPanel.receptionist) {
            int refNum = 3;
            for (int i = 0; i < Global.currentLevel.availablePerks.Count; i++) {
                if (Global.staff.staffPerkData.perks[Global.currentLevel.availablePerks[i].perk].availability[refNum]) {
                    float rnd = Random.Range(0f, 100f);
                    if (rnd <= Global.currentLevel.availablePerks[i].FreshHireProb) {
                        ps.perks[Global.currentLevel.availablePerks[i].perk] = true;
                    }
                }
            }
        }
        yield return null;

        // Runs only after all rolls, so the panel shows final wages, potentials and perks.
        Global.staffPanel.RefreshStaffPanel(false);
    }

    /// <summary>
    /// Rolls a potential from the level's per-role tier probabilities, which need at least 8
    /// entries. Roles 1, 2 and 3 pick the bartender, handyman and clerk arrays; any other value
    /// uses the maiden array.
    /// </summary>
    int CreateStaffPotential(int _refNum) {
        int potential = 0;
        float[] levelPotentialProb = Global.currentLevel.maidenPotentialProb;
        switch (_refNum) {
            case 1:
                levelPotentialProb = Global.currentLevel.bartenderPotentialProb;
                break;
            case 2:
                levelPotentialProb = Global.currentLevel.handymanPotentialProb;
                break;
            case 3:
                levelPotentialProb = Global.currentLevel.clerkPotentialProb;
                break;
        }
        bool foundLevel = false;
        // Tiers are tried from 7 down to 0, each with its own roll, and the first hit wins, so
        // higher tiers take precedence.
        for (int i = 7; i > -1; i--) {
            float rnd = Random.Range(0f, 100f);
            if (rnd <= levelPotentialProb[i]) {
                // Random.Range(1, 49) gives 1 to 48, so tier 3 yields 251 to 298 and tier 0 yields
                // 101 to 148.
                potential = Random.Range(1, 49) + 50*i + 100;
                foundLevel = true;
                break;
            }
        }
        if (!foundLevel) {
            // With no tier hit, the result falls in the same 101 to 148 band as tier 0.
            potential = Random.Range(1, 49) + 100;
        }
        return potential;
    }

    /// <summary>
    /// Fills one staff panel list with randomly picked pool entries, making _minRange to _maxRange
    /// - 1 picks (just _minRange when both are equal). Duplicate picks are skipped, so the list can
    /// end shorter.
    /// </summary>
    void DraftStaff(int _minRange, int _maxRange, List<ProStaff> _staffList, ProStaff[] _pro) {
        _staffList.Clear();
        int ran = Random.Range(_minRange, _maxRange);
        for (int i = 0; i < ran; i++) {
            int rand = Random.Range(0, _pro.Length);
            if (!_staffList.Contains(_pro[rand])) {
                // Pool components are reused between drafts, so perks and avatar are reset before
                // the candidate is listed.
                System.Array.Clear(_pro[rand].perks, 0, _pro[rand].perks.Length);

                // The target list decides gender: bartender and handyman get male avatars, maiden
                // and receptionist female ones.
                if (_staffList == Global.staffPanel.bartender || _staffList == Global.staffPanel.handyman) {
                    _pro[rand].AssignAvatarMale();
                }
                if (_staffList == Global.staffPanel.maiden || _staffList == Global.staffPanel.receptionist) {
                    _pro[rand].AssignAvatarFemale();
                }

                _staffList.Add(_pro[rand]); 
            }
        }
    }

	[ContextMenu("WorkNames")]
	void WorkNames(){
		string text = string.Empty;
		string nPath = Application.dataPath + "/../GuestNames.txt";
        StreamReader sr = new StreamReader(nPath);
        while ((text = sr.ReadLine()) != null) {
			string[] words = text.Split(' ');
			string editedName = words[0][0] + "." + words[1];
			gNames.Add(editedName);
		}
		sr.Close();
	}

    [ContextMenu("Manifest_Mai")]
    void ReadFromTextFileMai() {
		string text = string.Empty;
		string path = Application.dataPath + "/../Desc_Eng_Maiden.txt";
		StreamReader sr = new StreamReader(path);
        while ((text = sr.ReadLine()) != null) {
            ProStaff ps = maidenRoot.gameObject.AddComponent<ProStaff>();
            ps.staffInfo = text;

			int ranName = Random.Range(0, gNames.Count);
			string name = gNames[ranName];
			gNames.RemoveAt(ranName);

            ps.staffName = name;
            // Ability and potential come from their curves sampled at a uniform value in 0 to 100.
            ps.staffAbility = (int)abilityCurve.Evaluate(Random.Range(0f, 100f));
            ps.staffPotential = (int)potentialCurve.Evaluate(Random.Range(0f, 100f));
        }
		sr.Close();
    }
    
    [ContextMenu("Clear_Mai")]
    void ClearMai() {
        DestroyImmediate(maidenRoot.gameObject);

        GameObject newGo = new GameObject();
        newGo.transform.SetParent(this.transform);
        newGo.name = "maiden";
        maidenRoot = newGo.transform;
    }

    [ContextMenu("Manifest_Bar")]
    void ReadFromTextFileBar() {
		string text = string.Empty;
		string path = Application.dataPath + "/../Desc_Eng_Bartender.txt";
		StreamReader sr = new StreamReader(path);
        while ((text = sr.ReadLine()) != null) {
            ProStaff ps = bartenderRoot.gameObject.AddComponent<ProStaff>();
            ps.staffInfo = text;

			int ranName = Random.Range(0, gNames.Count);
			string name = gNames[ranName];
			gNames.RemoveAt(ranName);

            ps.staffName = name;
            ps.staffAbility = (int)abilityCurve.Evaluate(Random.Range(0f, 100f));
            ps.staffPotential = (int)potentialCurve.Evaluate(Random.Range(0f, 100f));
        }
		sr.Close();
    }

    [ContextMenu("Clear_Bar")]
    void ClearBar() {
        DestroyImmediate(bartenderRoot.gameObject);

        GameObject newGo = new GameObject();
        newGo.transform.SetParent(this.transform);
        newGo.name = "bartender";
        bartenderRoot = newGo.transform;
    }

    [ContextMenu("Manifest_Han")]
    void ReadFromTextFileHan() {
		string text = string.Empty;
		string path = Application.dataPath + "/../Desc_Eng_Handyman.txt";
		StreamReader sr = new StreamReader(path);
        while ((text = sr.ReadLine()) != null) {
            ProStaff ps = handymanRoot.gameObject.AddComponent<ProStaff>();
            ps.staffInfo = text;

			int ranName = Random.Range(0, gNames.Count);
			string name = gNames[ranName];
			gNames.RemoveAt(ranName);

            ps.staffName = name;
            ps.staffAbility = (int)abilityCurve.Evaluate(Random.Range(0f, 100f));
            ps.staffPotential = (int)potentialCurve.Evaluate(Random.Range(0f, 100f));
        }
		sr.Close();
    }

    [ContextMenu("Clear_Han")]
    void ClearHan() {
        DestroyImmediate(handymanRoot.gameObject);

        GameObject newGo = new GameObject();
        newGo.transform.SetParent(this.transform);
        newGo.name = "handyman";
        handymanRoot = newGo.transform;
    }

    [ContextMenu("Manifest_Rec")]
    void ReadFromTextFileRec() {
		string text = string.Empty;
		string path = Application.dataPath + "/../Desc_Eng_Receptionist.txt";
		StreamReader sr = new StreamReader(path);
        while ((text = sr.ReadLine()) != null) {
            ProStaff ps = receptionistRoot.gameObject.AddComponent<ProStaff>();
            ps.staffInfo = text;

			int ranName = Random.Range(0, gNames.Count);
			string name = gNames[ranName];
			gNames.RemoveAt(ranName);

            ps.staffName = name;
            ps.staffAbility = (int)abilityCurve.Evaluate(Random.Range(0f, 100f));
            ps.staffPotential = (int)potentialCurve.Evaluate(Random.Range(0f, 100f));
        }
		sr.Close();
    }

    [ContextMenu("Clear_Rec")]
    void ClearRec() {
        DestroyImmediate(receptionistRoot.gameObject);

        GameObject newGo = new GameObject();
        newGo.transform.SetParent(this.transform);
        newGo.name = "receptionist";
        receptionistRoot = newGo.transform;
    }

    int GetPotential(int ability) {
        int i = 0;

        return i;
    }

}
