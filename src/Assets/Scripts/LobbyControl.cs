/*
 * Drifts a camera rig around its start position with the mouse. Each frame the mouse delta moves
 * an X/Z offset that is clamped to between -amount and amount, and the offset then eases back
 * toward zero at a fifth of amount per second.
 */
using UnityEngine;

public class LobbyControl : MonoBehaviour
{
    Vector3 mousePos;
    public float amount = 5;
    public float clampAmount;
    public Transform camRig;
    Vector3 camDefaultPos;

    void Awake()
    {
        camDefaultPos = camRig.position;
    }

    void Update()
    {
        mousePos.x += Input.GetAxisRaw("Mouse X") * amount * Time.deltaTime;
        mousePos.z += Input.GetAxisRaw("Mouse Y") * amount * Time.deltaTime;
        mousePos.y = 0;

        mousePos.x = Mathf.Clamp(mousePos.x, -amount, amount);
        mousePos.z = Mathf.Clamp(mousePos.z, -amount, amount);
        camRig.position = camDefaultPos + mousePos;

        mousePos = Vector3.MoveTowards(mousePos, Vector3.zero, amount*0.2f * Time.deltaTime);
    }
}
