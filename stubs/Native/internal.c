/* Stand-in for the iOS native layer that the client reaches through DllImport("__Internal") (message boxes, activity
 * indicator, app version info, account kit, analytics and sharing, opening a URL). Every entry point hands its name and
 * its arguments, as text, to the one callback the host registered (native_set_callback: NativeLayer in Native.csproj),
 * which shows the message boxes and answers the "Object:Method[:param]" targets. Values returned here are plain:
 * not jailbroken, copies report 0. */
#include <stdio.h>
#include <stddef.h>

typedef void (*native_callback)(const char *entry, int argc, const char **argv);

static native_callback g_callback = NULL;

void native_set_callback(native_callback callback)
{
    g_callback = callback;
}

static void forward(const char *entry, int argc, const char **argv)
{
    if (g_callback != NULL)
        g_callback(entry, argc, argv);
}

#define FWD0(name) forward(name, 0, NULL)
#define FWD(name, ...)                                                   \
    do {                                                                 \
        const char *args_[] = { __VA_ARGS__ };                           \
        forward(name, (int)(sizeof(args_) / sizeof(args_[0])), args_);   \
    } while (0)

static const char *bool_text(int value) { return value ? "true" : "false"; }

/* ---- SystemMessageBox ---- */
void showMessageBoxCancel(const char *title, const char *message, const char *button, const char *cancelDelegate)
{
    FWD("showMessageBoxCancel", title, message, button, cancelDelegate);
}

void showMessageBoxCancelAndOther(const char *title, const char *message, const char *button, const char *other,
                                  const char *cancelDelegate, const char *otherDelegate)
{
    FWD("showMessageBoxCancelAndOther", title, message, button, other, cancelDelegate, otherDelegate);
}

void startPlayActivityIndicator(const char *message) { FWD("startPlayActivityIndicator", message); }
void stopPlayActivityIndicator(void) { FWD0("stopPlayActivityIndicator"); }

int copyDirectory(const char *fromDir, const char *toDir)
{
    FWD("copyDirectory", fromDir, toDir);
    return 0;
}

int copyDirectoryAsync(const char *fromDir, const char *toDir, const char *message)
{
    FWD("copyDirectoryAsync", fromDir, toDir, message);
    return 0;
}

/* ---- PlatformSysInfo: the answer goes to the named "Object:Method" target ---- */
void _GetBuildConfiguration(const char *message) { FWD("_GetBuildConfiguration", message); }
void _GetBundleIdentifier(const char *message) { FWD("_GetBundleIdentifier", message); }
void _GetBundleVersion(const char *message) { FWD("_GetBundleVersion", message); }

/* ---- PlatformState: the account and payment kit ---- */
void setMessageObjName(const char *objName) { FWD("setMessageObjName", objName); }

void lksdkInit(const char *appid, const char *appkey, const char *serverid, const char *cpid, const char *gameid)
{
    FWD("lksdkInit", appid, appkey, serverid, cpid, gameid);
}

void lksdkLogin(void) { FWD0("lksdkLogin"); }
void lksdkUserCenter(void) { FWD0("lksdkUserCenter"); }
void lksdkLogout(void) { FWD0("lksdkLogout"); }

void lksdkPayment(const char *productid, const char *serverid, const char *orderId, const char *amount,
                  const char *customInfo, const char *payDescription, const char *unuse2, const char *unuse3)
{
    FWD("lksdkPayment", productid, serverid, orderId, amount, customInfo, payDescription, unuse2, unuse3);
}

/* ---- Analytics ---- */
void startWithAppkey_sis(const char *key, int reportPolicy, const char *channel)
{
    char policy[16];
    snprintf(policy, sizeof(policy), "%d", reportPolicy);
    FWD("startWithAppkey_sis", key, policy, channel);
}

void setAppVersion(const char *ver) { FWD("setAppVersion", ver); }
void setLogEnable(int log) { FWD("setLogEnable", bool_text(log)); }
void setCrashReport(int report) { FWD("setCrashReport", bool_text(report)); }

void onEvent(const char *eventId) { FWD("onEvent", eventId); }
void onEvent_ss(const char *eventId, const char *label) { FWD("onEvent_ss", eventId, label); }

void onEvent_si(const char *eventId, int acc)
{
    char n[16];
    snprintf(n, sizeof(n), "%d", acc);
    FWD("onEvent_si", eventId, n);
}

void onEvent_ssi(const char *eventId, const char *label, int acc)
{
    char n[16];
    snprintf(n, sizeof(n), "%d", acc);
    FWD("onEvent_ssi", eventId, label, n);
}

void onEvent_d_si(const char *eventId, int duration)
{
    char n[16];
    snprintf(n, sizeof(n), "%d", duration);
    FWD("onEvent_d_si", eventId, n);
}

void onEvent_d_ssi(const char *eventId, const char *label, int duration)
{
    char n[16];
    snprintf(n, sizeof(n), "%d", duration);
    FWD("onEvent_d_ssi", eventId, label, n);
}

void beginEvent(const char *eventId) { FWD("beginEvent", eventId); }
void endEvent(const char *eventId) { FWD("endEvent", eventId); }
void beginEvent_ss(const char *eventId, const char *label) { FWD("beginEvent_ss", eventId, label); }
void endEvent_ss(const char *eventId, const char *label) { FWD("endEvent_ss", eventId, label); }

int isJailbroken(void)
{
    FWD0("isJailbroken");
    return 0;
}

void checkUpdate(void) { FWD0("checkUpdate"); }

/* ---- sharing ---- */
void openLog(int log) { FWD("openLog", bool_text(log)); }
void setSupportedInterfaceOrientations(int all) { FWD("setSupportedInterfaceOrientations", bool_text(all)); }
void setAppKey(const char *key) { FWD("setAppKey", key); }
void setWXAppId(const char *appid, const char *url) { FWD("setWXAppId", appid, url); }
void wxMessageType(const char *url) { FWD("wxMessageType", url); }
void setQQAppId(const char *appid, const char *url) { FWD("setQQAppId", appid, url); }
void setSupportQzoneSSO(int open) { FWD("setSupportQzoneSSO", bool_text(open)); }
void setSupportSinzSSO(int open) { FWD("setSupportSinzSSO", bool_text(open)); }
void setSupportTencentSSO(int open) { FWD("setSupportTencentSSO", bool_text(open)); }
void setFollowWeiboUids(const char *sinaUid, const char *tencUid) { FWD("setFollowWeiboUids", sinaUid, tencUid); }

void setShareText(const char *shareTitle, const char *shareText, const char *shareImg, const char *shareToSnsNames)
{
    FWD("setShareText", shareTitle, shareText, shareImg, shareToSnsNames);
}

/* ---- WebViewManager ---- */
void _OpenURL(const char *url) { FWD("_OpenURL", url); }
