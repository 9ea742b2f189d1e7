/// <summary>
/// Plain holder for one guide step's id, object names, text and force flag.
/// </summary>
class GuideEventTemplate
{
    public string mId = string.Empty;
    public string mActionObj = string.Empty;
    public string mTargetObj = string.Empty;
    public string mContent = string.Empty;
    public bool mForce = true;
}
