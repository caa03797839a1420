using UnityEngine;

public class BuilderStager : MonoBehaviour
{
    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.I))
        {
            Mail _mail = new Mail();
            _mail.type = Mail.Type.Letter;
            _mail.titleString = "Test String";
            _mail.mainString = "Heeeeeeeelllooooo";
            _mail.dateString = "Dtate...";
            _mail.fromString = "nobody";
            Global.mailController.AddMail(_mail);
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            foreach (AIController ai in Global.staff.staffList)
            {
                ai.GetComponent<AI_staff>().AskForRaise(20);
            }
        }
    }
}
