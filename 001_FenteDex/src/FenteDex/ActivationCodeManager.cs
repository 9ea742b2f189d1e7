/*
 * Builds an activation-code request from the logged-in account, the game id, the active gateway
 * and a user-entered key. It sends the request as an HTTP GET and turns the numeric reply into an
 * on-screen message. InitInfo must run before sendRequire, because the URL is built from the
 * fields it fills. OnActivationResult is the callback handed to the HTTP accessor.
 */
using System;
using System.Text;
using UnityEngine;
using Common;

namespace FenteDex
{
	internal class ActivationCodeManager : Singleton<ActivationCodeManager>
	{
		/// <summary>
		/// Fallback timeout for the request when no network config is set.
		/// </summary>
		private const int RequestOutTime = 10000;

		private string userName = string.Empty;

		private string gameId = string.Empty;

		private long gatewayId;

		private string keyCode = string.Empty;

		/// <summary>
		/// The placeholders are filled, in order, with the base address, user name, game id,
		/// gateway id and key code.
		/// </summary>
		private string ActivationCodeURL = "{0}?userName={1}&gameId={2}&gatewayId={3}&keyCode={4}";

		private StringBuilder strURL = new StringBuilder(1024);

		public void InitInfo(string ActivityKey)
		{
			userName = Singleton<LoginManager>.GetInstance().UserAccount;
			gameId = xyjClient.mADIDConfg.GameID;
			gatewayId = Singleton<ServiceManager>.GetInstance().ActiveGatewayID;
			keyCode = ActivityKey;
		}

		/// <summary>
		/// The shared builder is emptied and refilled on each call. String values are URL-escaped,
		/// while the gateway id is formatted as a number. An empty configured base falls back to a
		/// built-in one.
		/// </summary>
		private string CreateActivationRequestURL()
		{
			strURL.Length = 0;
			strURL.AppendFormat(ActivationCodeURL, new object[5]
			{
				string.IsNullOrEmpty(xyjClient.Setting.ActivationCode.ActivationCodeURL) ? "http://activation.example/union_mid/activityUser.php" : xyjClient.Setting.ActivationCode.ActivationCodeURL,
				WWW.EscapeURL(userName),
				WWW.EscapeURL(gameId),
				gatewayId,
				WWW.EscapeURL(keyCode)
			});
			return strURL.ToString();
		}

		public void sendRequire()
		{
			string url = CreateActivationRequestURL();
			// Uses the configured check timeout when network config exists, and otherwise the same
			// value as RequestOutTime.
			int time = ((xyjClient.Setting.NetConfig != null) ? xyjClient.Setting.NetConfig.HttpCheckTimeout : 10000);
			Singleton<HttpAccessor>.GetInstance().StartRequestGet(url, OnActivationResult, time, null);
		}

		/// <summary>
		/// Known reply codes map to message keys made of AC plus the code; for example, "-1406"
		/// shows AC-1406. Any other number, such as "7", shows message 105. A reply that is not an
		/// integer, such as "abc", throws, shows ACTIMEOUT and logs a warning. A null reply
		/// converts to 0 and shows AC0.
		/// </summary>
		private void OnActivationResult(string response)
		{
			try
			{
				int num = Convert.ToInt32(response);
				switch (num)
				{
				case 0:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC0");
					break;
				case 1:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC1");
					break;
				case -100:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-100");
					break;
				case -200:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-200");
					break;
				case -1010:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1010");
					break;
				case -1201:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1201");
					break;
				case -1261:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1261");
					break;
				case -1406:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1406");
					break;
				case -1414:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1414");
					break;
				case -1464:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1464");
					break;
				case -1465:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1465");
					break;
				case -1466:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1466");
					break;
				case -1468:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1468");
					break;
				case -1481:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1481");
					break;
				case -1482:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1482");
					break;
				case -1483:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1483");
					break;
				case -1485:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1485");
					break;
				case -1505:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1505");
					break;
				case -1553:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1553");
					break;
				case -1554:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-1554");
					break;
				case -2100:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-2100");
					break;
				case -2103:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-2103");
					break;
				case -10020:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-10020");
					break;
				case -10106:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-10106");
					break;
				case -11000:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("AC-11000");
					break;
				default:
					RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("105");
					break;
				}
			}
			catch (Exception ex)
			{
				RSingleton<Common.MessageCodeMgr>.GetInstance().ShowMessage("ACTIMEOUT");
				Debug.LogWarning("get response error:" + ex);
			}
		}
	}
}
