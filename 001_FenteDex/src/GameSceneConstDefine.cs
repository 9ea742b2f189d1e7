/*
 * Enumerations for animation sync targets, asset download priority, asset load result and
 * streaming load errors.
 */
using UnityEngine;

public enum AMSyncType 
{
    User,
    SceneCamera,
    SyncEntity,
    None,
}

public enum T3AnimatorTLSyncType
{
    NormalIntance = 0,
    User = 1,
    SceneCamera = 2,
    None = 3,
}

public enum AssetPRI
{
    /// <summary>
    /// Priorities start at 1 and rise with urgency; DownloadPRI_Mid is an alias of Plain at 2 and
    /// DownloadPRI_Urgent is an alias of Superlative at 4.
    /// </summary>
    DownloadPRI_Low = 1,                                
    DownloadPRI_Plain,                  
    DownloadPRI_Mid = DownloadPRI_Plain,
    DownloadPRI_High,                 
    DownloadPRI_Superlative,          
    DownloadPRI_Urgent = DownloadPRI_Superlative,
}

public enum AssetResult
{
    Result_Succeed = 1,                                    
    Result_Error,                  
}

public enum StreamingLoadError
{
    NoneError = 0,
    
    LinkError,
    CreateError,
    InternalError,
    UnknownStreamingObjecTypeError,
}
