/*
 * Opens web pages for the game, either through a native URL opener or in an embedded web view that
 * closes itself when the page reports "exit". LoadURL keeps at most one view alive, replacing any
 * previous one. It also injects scripts that wire the hosted page's back button to that exit
 * message. EvaluateJS and IsViewShowing act on the current view, doing nothing or reporting false
 * when there is none.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;


/*
 * 网页内嵌应用管理器
 * */

public class WebViewManager : FenteDex.Singleton<WebViewManager> {

	//声明DLL方法
	[DllImport("__Internal")]
	private static extern void _OpenURL(string url);

	/// <summary>
	/// Holds the only live web view; it is null when none is open.
	/// </summary>
	private WebViewObject webObj = null;

	private void ReleaseWebObject() {

		if (webObj == null) {
			return;
		}

		UnityEngine.Object.Destroy(webObj.gameObject);
		webObj = null;
	}

	public void OpenInternalApplication(string url) {

		if (String.IsNullOrEmpty (url)) {
			return;
		}
		// _OpenURL is resolved from the player binary itself through the "__Internal" import.
		_OpenURL (url);
	}

	public void LoadURL(string url) {

		if (String.IsNullOrEmpty (url)) {
			return;
		}
			
		if (webObj != null) {
			ReleaseWebObject ();
		}
		GameObject webObjGo = new GameObject ("T3WebView");
		// The view survives scene loads and is destroyed only through ReleaseWebObject.
		GameObject.DontDestroyOnLoad (webObjGo);
		webObj = webObjGo.AddComponent<WebViewObject> ();
		webObj.Init (
			(msg) => {
				// Any message containing "exit" destroys the view, including the one sent by the
				// back-button hook below.
				if (msg.Contains("exit")) {
					ReleaseWebObject();
				}
			});
		webObj.LoadURL (url);
		webObj.SetVisibility (true);
		switch (Application.platform) {
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
		{
			// On macOS and iOS, this defines window.Unity.call, which sends a message by briefly
			// inserting an iframe whose src is a 'unity:' URL.
			webObj.EvaluateJS(
				"window.addEventListener('load', function() {" +
				"\twindow.Unity = {" +
				"\t\tcall:function(msg) {" +
				"\t\t\tvar iframe = document.createElement('IFRAME');" +
				"\t\t\tiframe.setAttribute('src', 'unity:' + msg);" +
				"\t\t\tdocument.documentElement.appendChild(iframe);" +
				"\t\t\tiframe.parentNode.removeChild(iframe);" +
				"\t\t\tiframe = null;" +
				"\t\t}" +
				"\t}}, false);");
			break;
		}
		}
		// After load, this finds the first iframe's document and takes the first link whose class
		// is exactly 'dh_1' (a link with extra classes does not match). It then makes that link's
		// click call Unity.call('exit').
		webObj.EvaluateJS (
			@"window.addEventListener('load', function() {" + 
			//定义查找class为指定className的dom元素
			@"function getEleByCls(clsName,doc,tagName) { " + 
			@" var classElements = []; " + 
			@" allElements = doc.getElementsByTagName(tagName);" +
			@" for (var i=0; i< allElements.length; i++ ) { if (allElements[i].className == clsName ) {" +
			@" classElements[classElements.length] = allElements[i]; } } return classElements; }" + 
			//拿到话费充值页面
			@"var childWin = document.getElementsByTagName('iframe')[0].contentWindow;" + 
			//拿到话费充值页面的返回按钮
			@"var btn = getEleByCls('dh_1',childWin.document, 'a')[0];" +
			//绑定一个function到返回按钮，触发关闭webview
			@"btn.onclick = function() {" +
			@"Unity.call('exit');" +
			@"};" +
			@"}, false);");
	}

	public void EvaluateJS(string js) {

		if (string.IsNullOrEmpty (js)) {
			return;
		}

		if (webObj == null) {
			return;
		}

		webObj.EvaluateJS (js);
	}

	public bool IsViewShowing() {
	
		if (webObj == null) {
			return false;
		}
		// Reports only whether a view object exists; the visibility set in LoadURL is not checked.
		return true;
	}

}
