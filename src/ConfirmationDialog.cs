/*
 * Builds a yes/no dialog from the ConfirmationDialog prefab in Resources and places it under the
 * camera's CenterAnchor. Awake runs during Instantiate, so the text meshes are found before Create
 * sets the message and labels. Callers set yesCallback or noCallback on the returned object's
 * component, and YesHandler or NoHandler runs the matching callback, if set, and then destroys the
 * dialog.
 */
using UnityEngine;
using System;

public class ConfirmationDialog : MonoBehaviour
{
  tk2dTextMesh messageText;
  tk2dTextMesh noLabelText;
  tk2dTextMesh yesLabelText;
  public Action yesCallback;
  public Action noCallback;

  public static Transform Create() 
  {
    return Create("really?", "yes", "no");
  }

  public static Transform Create(string message, string yes, string no) 
  {
    var prefab = Resources.Load("ConfirmationDialog");
    GameObject go = GameObject.Instantiate(prefab) as GameObject;
    Transform trans = go.transform;
    // Without a CenterAnchor child the dialog keeps the prefab's position and has no parent.
    Transform center = tk2dCamera.inst.transform.FindChild("CenterAnchor");
    if( center )
    {
      trans.parent = center;
      trans.localPosition = new Vector3(0, 0, -5);
    }

    ConfirmationDialog confirm = go.GetComponent<ConfirmationDialog>();
    confirm.Message = message;
    confirm.YesLabel = yes;
    confirm.NoLabel = no;

    return go.transform;
  }

  public string YesLabel
  {
    get { return yesLabelText.text; }
    set { Util.UpdateText(yesLabelText, value); }
  }

  public string NoLabel
  {
    get { return noLabelText.text; }
    set { Util.UpdateText(noLabelText, value); }
  }

  public string Message
  {
    get { return messageText.text; }
    set { Util.UpdateText(messageText, value); }
  }
  
  void Awake()
  {
    messageText = transform.FindChild("message").GetComponent<tk2dTextMesh>();
    yesLabelText = transform.FindChild("yesButton/text").GetComponent<tk2dTextMesh>();
    noLabelText = transform.FindChild("noButton/text").GetComponent<tk2dTextMesh>();

    name = "ConfirmationDialog";

    // A 1000 by 2000 collider reaching far past the dialog makes pointer raycasts hit it rather
    // than objects behind it.
    var collider = gameObject.AddComponent<BoxCollider>();
    collider.center = new Vector3( 0, 0, 0.5f );
    collider.size = new Vector3( 1000, 2000, 1 );
  }

  void YesHandler() 
  {
    // The callback runs before Close, so it still sees the dialog object intact.
    if( yesCallback != null )
      yesCallback();
    Close();
  }
  void NoHandler() 
  {
    if( noCallback != null )
      noCallback();
    Close();
  }

  void Close()
  {
    var collider = transform.GetComponent<BoxCollider>();
    print(collider.center);
    print(collider.size);
    Destroy(gameObject);
  }
}
