/*
 * Test dialog that shows itself after one second and fills a ListBox, giving each item a green
 * block labeled with its index and logging the index of selected items.
 */
using UnityEngine;

public class listboxTest : DialogBase {

    public listboxTest() { }

    public override void Start() {
        base.Invoke("Show", 1f);

        var lb = transform.FindChild("ListBox").GetComponent<ListBox>();
        lb.Initialize(8, 70f, true);
    }

    public override void Update() {
    }

    /// <summary>
    /// Takes a two-element array holding the item GameObject and then its int index; the label sits
    /// at z -1 so it draws in front of the block.
    /// </summary>
    void ChumpySetItem(object[] objArr) {
        // arr 0 is gameobject
        // arr 1 is index
        var playButton = objArr[0] as GameObject;
        var index = (int)(objArr[1]);

        var go = Instantiate(Resources.Load("block")) as GameObject;
        go.GetComponent<tk2dSprite>().color = Color.green;
        go.transform.parent = playButton.transform;
        go.transform.localPosition = Vector3.zero;

        var textGo = Instantiate(Resources.Load("test/TextMesh")) as GameObject;
        textGo.transform.parent = go.transform;
        textGo.transform.localPosition = new Vector3(0f, 0f, -1f);
        var textMesh = textGo.GetComponent<tk2dTextMesh>();
        textMesh.text = index.ToString();
        textMesh.Commit();
    }

    void ChumpySelected(int index) {
        print("ChumpySelected index: " + index);
    }

}
