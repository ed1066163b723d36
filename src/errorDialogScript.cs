using UnityEngine;

public class errorDialogScript : MonoBehaviourEx {
	
	bool requireExit;
	
	void Start () 
	{	
		this.transform.parent = tk2dCamera.inst.transform.FindChild("CenterAnchor");
		this.transform.localPosition = new Vector3(0, 0, -5);
	}
	
	public void ShowMessage(string s, bool requireExit)
	{
		this.requireExit = requireExit;
		Util.UpdateText(this.transform.FindChild("messageText").GetComponent<tk2dTextMesh>(), s);
		#if UNITY_ANDROID
		Metrics.CustomEvent("Fatal error logged: \n" + s);
		#endif
	}
	
	void HandleExitButton()
	{
		if(requireExit)
		{
			ExecuteAfter(0.5f, () =>
			{ 
				print ("forced exit");
				Application.Quit();
			});						
		}
		else
		{
			Destroy(gameObject);			
		}
	}	
}
