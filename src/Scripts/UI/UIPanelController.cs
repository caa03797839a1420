public class UIPanelController
{
	//Index into Panel.panels
	public enum Panel
	{
		House_Mailbox = 4,
	}
}
