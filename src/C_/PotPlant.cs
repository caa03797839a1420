/*
 * Animates a placed pot plant and tracks how dry it is. On placement it keeps either the Animator
 * rig or the baked MeshAnimator, removes the other, and grows the plant in over about a second. It
 * then loops: it plays a sway, waits 4 to 9 seconds, and lowers condition by the wait times the
 * level's drySpeed, resetting it to 100 if watered was set. ReflectStateGraphics maps condition to
 * a state and material and adds the plant to the shared potPlantQueue once it is no longer fresh.
 */
using FSG.MeshAnimator;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PotPlant : MonoBehaviour
{
    public bool useBakedMesh;

    public Transform plant;
    public MeshAnimator ma;
    public Animator anim;
    public Material[] levelMat;
    public SkinnedMeshRenderer leafRenderer;
    public AIController posted;
    public GridPanel nearestGP;
    public Transform[] wateringPoint;

    public PlantState state;

    public bool watered;
    public float condition;

    public enum PlantState { Fresh, Dry, Dying, Dead }

    public IEnumerator Thread()
    {
        if (!useBakedMesh)
        {
            // The unused visual is destroyed after one second; in the Animator case the animated
            // transform becomes the plant that gets scaled and rotated.
            Destroy(plant.gameObject, 1);
            plant = null;
            plant = anim.transform;
        }
        else if (useBakedMesh)
        {
            Destroy(anim.gameObject, 1);
            ma.Play();
            ma.OnAnimationFinished += OnAnimationFinished;
        }

        plant.localEulerAngles = new Vector3(0, UnityEngine.Random.Range(0f, 360f), 0);
        plant.localScale = Vector3.zero;

        yield return null;

        plant.gameObject.SetActive(true);

        yield return null;

        // Uses unscaled time so growth is not affected by the time scale. Height reaches full size
        // at about 0.71 of the way through, and width keeps growing to the end.
        for (float i = 0; i < 1; i = i + Time.unscaledDeltaTime)
        {
            plant.localScale = new Vector3(i, Mathf.Clamp01(1.4f * i), i);
            yield return null;
        }

        yield return null;
        condition = UnityEngine.Random.Range(80f, 99f);

        while (true)
        {
            if (!useBakedMesh)
            {
                anim.SetTrigger("Move");
            }
            else if (useBakedMesh)
            {
                ma.speed = 0.8f;
                ma.Play("leafMove");
            }

            float rand = UnityEngine.Random.Range(4f, 9f);
            yield return new WaitForSeconds(rand);
            // With drySpeed 2, a 5-second wait costs 10 condition. Watering is only applied here,
            // after that tick's loss, so a watered plant returns to 100 on the next tick.
            condition -= rand * Global.currentLevel.drySpeed;

            if (watered == true)
            {
                condition = 100;
                watered = false;
            }

            ReflectStateGraphics();
            yield return null;
        }
    }

    public void ItemPlaced()
    {
        // The coroutine runs up to its first yield inside this call, before the grid panel lookup
        // below.
        StartCoroutine("Thread");
        nearestGP = GetNearestGP();
    }

    private GridPanel GetNearestGP()
    {
        GridPanel returnGP = null;

        RaycastHit hit;

        // Casts from one unit above the plant straight down two units against the grid layer; the
        // result is null if no grid panel is hit.
        if (Physics.Raycast(transform.position + Vector3.up, Vector3.down, out hit, 2, Global.grid.gridMask))
        {
            returnGP = hit.transform.gameObject.GetComponent<GridPanel>();
        }

        return returnGP;
    }

    public void ReflectStateGraphics()
    {
        PlantState checkState = PlantState.Fresh;
        // Thresholds: above 50 is Fresh, 21 to 50 Dry, above 0 up to 20 Dying, and exactly 0 Dead.
        condition = Mathf.Clamp(condition, 0, 100);

        if (condition > 50)
        {
            checkState = PlantState.Fresh;
        }
        else if (condition <= 50)
        {
            if (condition == 0)
            {
                checkState = PlantState.Dead;
            }
            else if (condition != 0)
            {
                if (condition > 0 && condition <= 20)
                {
                    checkState = PlantState.Dying;
                }
                if (condition > 20 && condition <= 50)
                {
                    checkState = PlantState.Dry;
                }
            }
        }
        
        // Materials change only when the state changes. Because state starts as Fresh, a plant
        // that stays fresh keeps its original material. levelMat is indexed by the enum order, so
        // it needs four entries in that order.
        if (checkState != state)
        {
            state = checkState;

            if (!useBakedMesh)
            {
                leafRenderer.material = levelMat[(int)state];
            }
            else if (useBakedMesh)
            {
                ma.GetComponent<MeshRenderer>().material = levelMat[(int)state];
            }

            // A plant is queued once on leaving Fresh and is never added twice; this code never
            // takes it off the queue.
            if (state != PlantState.Fresh && !Global.objectNavigation.potPlantQueue.Contains(this))
            {
                Global.objectNavigation.potPlantQueue.Add(this);
            }
        }
    }

    void OnAnimationFinished(string _anim)
    {
        // After a sway, the baked mesh returns to idle at normal speed.
        if (_anim == "leafMove")
        {
            ma.speed = 1;
            ma.Play("idle");
        }
    }
}
