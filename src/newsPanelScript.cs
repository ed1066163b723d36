/*
 * Downloads news XML from the CDN each time the panel is shown and renders every entry into one
 * text mesh inside a scroll panel. OnBeforeShow resets the buffer and shows the loading text.
 * DownloadNews then starts the download coroutine and sizes the scroll panel to a placeholder
 * height of 300. ShowNews, the download callback, builds the text and resizes the panel to fit the
 * rendered text.
 */
using System;
using UnityEngine;
using System.Globalization;
using System.Text;
using System.IO;
using System.Xml;

public class newsPanelScript : MonoBehaviour {
	private ScrollPanel scrollPanel;
	private Vector3 extents;
	private bool isLoading;
    private StringBuilder sb;
    private Transform loadingText;

	private void Start() {
		scrollPanel = transform.FindChild("ScrollPanel").GetComponent<ScrollPanel>();
		extents = new Vector3(Settings.ScaledRes.x / 2f, 400, 1); 
        loadingText = transform.FindChild("loadingText");
	}

	private void OnBeforeShow() {
        sb = new StringBuilder();
        loadingText.renderer.enabled = true;
		DownloadNews();
	}
	
	private void DownloadNews() {
		string url = string.Format("{0}news.xml", Settings.cdnFolder);
		StartCoroutine(NetUtil.coDownloadXmlFile(url, ShowNews));

		isLoading = true;
		scrollPanel.Initialize(extents, 300);
	}
	
	private void ShowNews(string data) {
        loadingText.renderer.enabled = false;

		XmlDocument doc = new XmlDocument();
		doc.XmlResolver = null;
		doc.Load(new StringReader(data));
		
		foreach (XmlNode node in doc.SelectNodes("news/entry")) {
            if (node.Attributes["from"] != null) {
                string label = node.Attributes["from"].Value;

                DateTime date;
                // Dates must be in yyyyMMdd form; an absent or unparseable date leaves the label
                // without one.
                if (node.Attributes["date"] != null && DateTime.TryParseExact(node.Attributes["date"].Value, "yyyyMMdd",
                        CultureInfo.InvariantCulture, DateTimeStyles.None, out date)) {
                    label += string.Format(" ({0})", date.ToShortDateString());
                }

                sb.Append(label + ": \n");
            }

			sb.Append(node.InnerText + "\n\n");
		}
		
		isLoading = false;

        GameObject nameGo = Instantiate(Resources.Load("NewsText")) as GameObject;
		nameGo.name = "entryNameGo";
		tk2dTextMesh ttm = nameGo.GetComponent<tk2dTextMesh>();

		// maxChars is raised to the full text length so that the mesh does not truncate the text.
		ttm.maxChars = sb.Length;
		ttm.anchor = TextAnchor.UpperLeft;
		Util.UpdateText(ttm, sb.ToString());
		
		Transform nameTrans = nameGo.transform;

		// The scroll height is the rendered mesh's full height, which is twice its bounds extent.
		scrollPanel.Initialize(extents, ttm.GetComponent<MeshFilter>().mesh.bounds.extents.y * 2);
		nameTrans.parent = scrollPanel.transform.FindChild("slidingPanel");
		nameTrans.localPosition = new Vector3(-250, 0, -0.1f);
		
		scrollPanel.ReturnToTop();
		scrollPanel.BobDown();
	}

	private struct Entry {
		public string text;
	}
}
